/*
 * Hosts the login screen as three panels in one loaded XAML tree and switches between them by
 * toggling visibility. The login panel is the hub: the reset-password and register panels are each
 * shown in its place and closed back to it. The password boxes are linked to the view model in
 * both directions by hand. PasswordChanged events write into Password and ConfirmPassword, and
 * PropertyChanged handlers copy values back into the boxes. OnInitialized depends on the DI
 * constructor having set _viewModel and on the named elements that GUI.LoadComponent creates.
 */
using System;
using System.ComponentModel;
using TELTALIA.ViewModels.Mobile;
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Mobile
{
    /// <summary>
    /// View in charge of connecting to the server by using the standard functionalities: login, password recovery
    /// and registration.
    /// </summary>
    public class LoginView: UserControl, GALLANIX.MVVM.INavigationAware
    {
        /// <summary>
        /// Set only by the DI constructor. When the parameterless constructor is used, it stays
        /// null and OnInitialized is never subscribed.
        /// </summary>
        private readonly ViewModels.Shared.LoginViewModel _viewModel;

        private Button _forgotPasswordButton;

        private Button _backButton;

        private Button _registerButton;
        
        private Button _backButtonInRegister;

        private FrameworkElement _loginContainer;
        private FrameworkElement _resetPasswordContainer;
        private FrameworkElement _registerContainer;

        private PasswordBox _passwordInput;
        private PasswordBox _passwordRegisterInput;
        private PasswordBox _passwordConfirmationRegisterInput;

        
        public LoginView()
        {
        }

        /// <summary>
        /// Tells ActivatorUtilities to pick this constructor over the parameterless one when the
        /// view is built through dependency injection.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public LoginView(LoginViewModel viewModel)
        {
            _viewModel = viewModel;
            // Subscribed before the XAML is loaded, so the handler is attached before loading can
            // raise Initialized.
            Initialized += OnInitialized;
            InitializeComponent();
        }

        /// <summary>
        /// The DataContext is assigned before LoadComponent, so the loaded markup starts out with
        /// the view model as its context.
        /// </summary>
        private void InitializeComponent()
        {
            DataContext = _viewModel;
            GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/LoginView.xaml");
        }
        
        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            // The as-casts yield null when a name is missing or has another type, and the
            // subscriptions below would then throw NullReferenceException.
            _forgotPasswordButton = FindName("ForgotPasswordButton") as Button;
            _backButton = FindName("BackButton") as Button;
            _registerButton = FindName("RegisterButton") as Button;
            _backButtonInRegister = FindName("BackButtonInRegister") as Button;
            _loginContainer = FindName("LoginContainer") as FrameworkElement;
            _resetPasswordContainer = FindName("ResetPasswordContainer") as FrameworkElement;
            _registerContainer = FindName("RegisterContainer") as FrameworkElement;

            _passwordInput = FindName("PasswordInput") as PasswordBox;
            _passwordRegisterInput = FindName("PasswordRegisterInput") as PasswordBox;
            _passwordConfirmationRegisterInput = FindName("PasswordConfirmationRegisterInput") as PasswordBox;

            _backButton.Click += goToLoginPanel;
            _forgotPasswordButton.Click += goToResetPasswordPanel;
            _registerButton.Click += goToRegisterPanel;
            _backButtonInRegister.Click += goToLoginPanelFromRegister;
            
            // Two handlers sit on the same event and each filters by property name, so one
            // notification updates only the boxes it concerns.
            _viewModel.PropertyChanged += password_PropertyChanged;
            _viewModel.PropertyChanged += confirmPassword_PropertyChanged;
            // This is the box-to-view-model direction. With the PropertyChanged handlers above, it
            // forms the two-way link that this code keeps by hand.
            _passwordInput.PasswordChanged += passwordInput_PasswordChanged;
            _passwordRegisterInput.PasswordChanged += passwordRegisterInput_PasswordChanged;
            _passwordConfirmationRegisterInput.PasswordChanged += passwordConfirmationdRegisterInput_PasswordChanged;
        }

        /// <summary>
        /// Only the navigation callback is passed to the view model. The parameters received here
        /// are dropped, and null is passed instead.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _viewModel.NavigateTo(navigationRequest, null);
        }

        /// <summary>
        /// Grants the leave request at once by invoking the callback, without checking any state.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded?.Invoke();
        }
        
        /// <summary>
        /// Each panel switch touches only the two panels involved. The third panel keeps whatever
        /// visibility it already had.
        /// </summary>
        private void goToResetPasswordPanel(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Collapsed;
            _resetPasswordContainer.Visibility = Visibility.Visible;
        }

        private void goToRegisterPanel(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Collapsed;
            _registerContainer.Visibility = Visibility.Visible;
        }

        private void goToLoginPanel(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Visible;
            _resetPasswordContainer.Visibility = Visibility.Collapsed;
        }

        private void goToLoginPanelFromRegister(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Visible;
            _registerContainer.Visibility = Visibility.Collapsed;
        }

        private void requestNavigation(string name, params object[] args)
        {
            Visibility = Visibility.Visible;
        }

        private void passwordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The login box and the register box both write the same Password property, so the box
            // typed in last sets the value.
            _viewModel.Password = _passwordInput.Password;
        }

        private void passwordConfirmationdRegisterInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.ConfirmPassword = _passwordConfirmationRegisterInput.Password;
        }

        private void passwordRegisterInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = _passwordRegisterInput.Password;
        }

        private void password_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Equals on a null PropertyName would throw. Otherwise only the named property
            // triggers the copy, and the value goes into both boxes because both mirror the single
            // Password property.
            if (!args.PropertyName.Equals("LoginPassword")) return;
            _passwordInput.Password = _viewModel.Password;
            _passwordRegisterInput.Password = _viewModel.Password;
        }

        private void confirmPassword_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only ConfirmPassword notifications reach the confirmation box. The other boxes are
            // left to password_PropertyChanged.
            if (!args.PropertyName.Equals("ConfirmPassword")) return;
            _passwordConfirmationRegisterInput.Password = _viewModel.ConfirmPassword;
        }

    }
}
