/*
 * Runs the login screen. It switches among the login, password-reset and registration panels by
 * toggling their visibility. It also keeps three password boxes and the view model's Password and
 * ConfirmPassword in step, in both directions. The injected constructor loads the markup;
 * OnInitialized then sets the data context, looks up the named elements and wires the click,
 * PasswordChanged and PropertyChanged handlers, so every handler depends on that lookup. The
 * parent's navigation callback is stored by NavigateTo and reached through requestNavigation,
 * which makes the view visible before forwarding.
 */
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using TELTALIA.ViewModels.Shared;
using TELTALIA.Models;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using NoesisExtensions.Utilities;
using System;
using System.ComponentModel;

namespace TELTALIA.Views.Coach
{
    public class LoginView : NoesisUserControl, INavigationAware
    {
        private IUserSettings _userSettings;

        private LoginViewModel _viewModel;

        private Button _forgotPasswordButton;

        private Button _backButton;

        private Button _registerButton;

        private Button _backButtonInRegister;

        private FrameworkElement _loginContainer;

        private FrameworkElement _resetPasswordContainer;

        private FrameworkElement _registerButtonContainer;

        private FrameworkElement _registerContainer;

        private PasswordBox _passwordInput;

        private PasswordBox _passwordRegisterInput;

        private PasswordBox _passwordConfirmationRegisterInput;

        private Image _coachBackground;

        private Image _playerBackground;

        private Button _loginButton;

        private Action<string, object[]> _navigationRequest;

        /// <summary>
        /// Leaves _viewModel unset and loads no markup; only the injected constructor below
        /// prepares the control.
        /// </summary>
        public LoginView()
        { }

        /// <summary> 
        /// Constructor for the class using viewModel as argument.
        /// </summary> 
        /// <param name="viewModel"> An instance of the viewModel.</param> 
        [ActivatorUtilitiesConstructor]
        public LoginView(LoginViewModel viewModel)
        {
            // The view model is stored first; OnInitialized reads it to set DataContext and to
            // subscribe to its PropertyChanged.
            _viewModel = viewModel;
            InitializeComponent();

        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/LoginView.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            // Giving the view model as DataContext lets the markup bind to it; the password boxes
            // are kept in step by the handlers below instead.
            DataContext = _viewModel;

            // Each lookup casts with 'as', so an element missing from the markup or of another
            // type gives null, and the handler wiring below then throws; the names here must match
            // the markup.
            _forgotPasswordButton = FindName("ForgotPasswordButton") as Button;
            _backButton = FindName("BackButton") as Button;
            _registerButton = FindName("RegisterButton") as Button;
            _backButtonInRegister = FindName("BackButtonInRegister") as Button;
            _loginContainer = FindName("LoginContainer") as FrameworkElement;
            _resetPasswordContainer = FindName("ResetPasswordContainer") as FrameworkElement;
            _registerButtonContainer = FindName("RegisterButtonContainer") as FrameworkElement;
            _registerContainer = FindName("RegisterContainer") as FrameworkElement;
            _passwordInput = FindName("PasswordInput") as PasswordBox;
            _passwordRegisterInput = FindName("PasswordRegisterInput") as PasswordBox;
            _passwordConfirmationRegisterInput = FindName("PasswordConfirmationRegisterInput") as PasswordBox;
            _coachBackground = FindName("CoachBackground") as Image;
            _playerBackground = FindName("PlayerBackground") as Image;
            _loginButton = FindName("LoginButton") as Button;

            // Each back button returns to the login panel and hides only the panel it came from.
            _backButton.Click += goToLoginPanel;
            _forgotPasswordButton.Click += goToResetPasswordPanel;
            _registerButton.Click += goToRegisterPanel;
            _backButtonInRegister.Click += goToLoginPanelFromRegister;

            // Two separate handlers are attached; each one ignores every property name except its
            // own.
            _viewModel.PropertyChanged += password_PropertyChanged;
            _viewModel.PropertyChanged += confirmPassword_PropertyChanged;
       
            // The login box and the registration box both write the same Password property, so
            // whichever box was edited last sets it.
            _passwordInput.PasswordChanged += passwordInput_PasswordChanged;
            _passwordRegisterInput.PasswordChanged += passwordRegisterInput_PasswordChanged;
            _passwordConfirmationRegisterInput.PasswordChanged += passwordConfirmationdRegisterInput_PasswordChanged;

            Visibility = Visibility.Visible;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        { }

        /// <summary>
        /// The parameters are not forwarded: the view model receives null. It also gets
        /// requestNavigation rather than the parent's callback, so the view is made visible before
        /// each request is passed on.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            // Shown while the view model is active; NavigateFrom hides it again.
            Visibility = Visibility.Visible;
            _navigationRequest = navigationRequest;
            _viewModel.NavigateTo(requestNavigation, null);
        }

        /// <summary>
        /// Confirms leaving at once by invoking the continuation, so this view never holds back a
        /// page change.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        /// <summary>
        /// Only hides the view; the navigationEnded callback is not invoked here.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            Visibility = Visibility.Hidden;
        }



        /// <summary>
        /// Panels are switched in pairs: login is swapped with reset here and with register in
        /// goToRegisterPanel, and the other container's visibility is left as it was.
        /// </summary>
        private void goToResetPasswordPanel(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Hidden;
            _resetPasswordContainer.Visibility = Visibility.Visible;
        }

        private void goToRegisterPanel(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Hidden;
            _registerContainer.Visibility = Visibility.Visible;
        }

        private void goToLoginPanel(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Visible;
            _resetPasswordContainer.Visibility = Visibility.Hidden;
        }

        private void goToLoginPanelFromRegister(object sender, RoutedEventArgs args)
        {
            _loginContainer.Visibility = Visibility.Visible;
            _registerContainer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// _navigationRequest must have been stored by NavigateTo first; the view is made visible
        /// and the name and arguments are then passed on unchanged.
        /// </summary>
        private void requestNavigation(string name, params object[] args)
        {
            Visibility = Visibility.Visible;
            _navigationRequest(name, args);
        }

        private void passwordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = _passwordInput.Password;
        }

        private void passwordConfirmationdRegisterInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.ConfirmPassword = _passwordConfirmationRegisterInput.Password;
        }

        /// <summary>
        /// Writes the same view-model Password as the login box. When the view model reports the
        /// change, password_PropertyChanged copies the value into both boxes, so the login and
        /// registration boxes show the same password.
        /// </summary>
        private void passwordRegisterInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = _passwordRegisterInput.Password;
        }

        private void password_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so only the exact name
            // "Password" passes.
            if (!args.PropertyName.Equals("Password"))
            {
                return;
            }

            // Both boxes take the view model's value, which lets the view model set or clear the
            // password from its side.
            _passwordInput.Password = _viewModel.Password;
            _passwordRegisterInput.Password = _viewModel.Password;
        }

        private void confirmPassword_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals("ConfirmPassword"))
            {
                return;
            }

            // Only the registration confirmation box mirrors ConfirmPassword; the login panel has
            // no matching box.
            _passwordConfirmationRegisterInput.Password = _viewModel.ConfirmPassword;
        }
    }
}
