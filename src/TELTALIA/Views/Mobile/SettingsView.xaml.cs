/*
 * Backs a settings view whose three password boxes are kept in two-way sync with the view model by
 * hand. Each box's PasswordChanged writes to its view-model property, and a PropertyChanged
 * handler for each property writes back to the box. A text block is shown only while the view
 * model's WarningMessage is non-empty. A placeholder shows one asterisk per character of the
 * stored password length from UserSettings. The view model's navigation requests pass through a
 * private method to the callback kept by NavigateTo.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Noesis;
using GALLANIX.MVVM;
using TELTALIA.ViewModels.Mobile;
using GALLANIX.UI.UserControls;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Mobile
{
    public class SettingsView : NoesisUserControl, INavigationAware
    {
        #region Private Member Variables

        private readonly SettingsViewModel _viewModel;
        private readonly IModalViewPresenter _modalPresenter;
        private readonly GALLANIX.MVVM.View.IView<LoginView> _loginView;

        private PasswordBox _currentPasswordBox;
        private PasswordBox _newPasswordBox;
        private PasswordBox _confirmPasswordBox;

        private TextBlock _warningMessageTextBlock;

        /// <summary>
        /// Holds asterisks standing for the saved password's length, not the password itself.
        /// </summary>
        private TextBox _passwordPlaceolder;

        private Action<string, object[]> _navigationRequest;

        #endregion

        #region Constructor

        public SettingsView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public SettingsView(SettingsViewModel viewModel, IModalViewPresenter modalPresenter, GALLANIX.MVVM.View.IView<LoginView> loginView)
        {
            _viewModel = viewModel;
            _modalPresenter = modalPresenter;
            _loginView = loginView;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            DataContext = _viewModel;
            GUI.LoadComponent(this, $"Assets/Manager/Views/Mobile/{GetType().Name}.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            _currentPasswordBox = FindName("CurrentPasswordBox") as PasswordBox;
            _newPasswordBox = FindName("NewPasswordBox") as PasswordBox;
            _confirmPasswordBox = FindName("ConfirmPasswordBox") as PasswordBox;

            _warningMessageTextBlock = FindName("WarningMessageTextBlock") as TextBlock;

            _passwordPlaceolder = FindName("PasswordPlaceholder") as TextBox;

            // Each box is filled from the view model before its PasswordChanged handler is
            // attached, so this first copy does not write back into the view model.
            _currentPasswordBox.Password = _viewModel.Password;
            // A change in the view model sets the box, whose PasswordChanged then writes the same
            // value back to the view model.
            _viewModel.PropertyChanged += propertyChanged_Password;
            _currentPasswordBox.PasswordChanged += currentPasswrodBox_PasswordChanged;

            _newPasswordBox.Password = _viewModel.NewPassword;
            _viewModel.PropertyChanged += propertyChanged_NewPassword;
            _newPasswordBox.PasswordChanged += newPasswrodBox_PasswordChanged;

            _confirmPasswordBox.Password = _viewModel.ConfirmPassword;
            _viewModel.PropertyChanged += propertyChanged_ConfirmPassword;
            _confirmPasswordBox.PasswordChanged += confirmPasswrodBox_PasswordChanged;

            // The warning's visibility is updated only on change, so it keeps its XAML state until
            // WarningMessage first changes.
            _viewModel.PropertyChanged += propertyChanged_WarningMessage;

            // Called once here for the current length, then again each time UserSettings reports a
            // PasswordLength change.
            updatePasswordPlaceholder();
            _viewModel.UserSettings.PropertyChanged += propertyChanged_PasswordLength;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The view model receives the private requestNavigation wrapper rather than the raw
        /// callback, and null instead of the incoming parameters.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            _viewModel.NavigateTo(requestNavigation, null);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        /// <summary>
        /// The view model gets an empty completion callback, and navigationEnded runs right after,
        /// without waiting for the view model.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(() => {});
            navigationEnded();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Calls the callback stored by NavigateTo, reading it at call time, so a later NavigateTo
        /// redirects requests the view model already holds.
        /// </summary>
        private void requestNavigation(string viewName, object[] args)
        {
            _navigationRequest(viewName, args);
        }

        private void propertyChanged_Password(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // PropertyChanged is raised for every property, so each handler filters by name;
            // nameof yields just "Password".
            if(!args.PropertyName.Equals(nameof(_viewModel.Password)))
            {
                return;
            }

            _currentPasswordBox.Password = _viewModel.Password;
        }

        private void currentPasswrodBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = _currentPasswordBox.Password;
        }

        private void propertyChanged_NewPassword(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if(!args.PropertyName.Equals(nameof(_viewModel.NewPassword)))
            {
                return;
            }
            
            _newPasswordBox.Password = _viewModel.NewPassword;
        }

        private void newPasswrodBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.NewPassword = _newPasswordBox.Password;
        }

        private void propertyChanged_ConfirmPassword(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if(!args.PropertyName.Equals(nameof(_viewModel.ConfirmPassword)))
            {
                return;
            }
            
            _confirmPasswordBox.Password = _viewModel.ConfirmPassword;
        }

        private void confirmPasswrodBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.ConfirmPassword = _confirmPasswordBox.Password;
        }

        private void propertyChanged_WarningMessage(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if(!args.PropertyName.Equals(nameof(_viewModel.WarningMessage)))
            {
                return;
            }

            if(string.IsNullOrEmpty(_viewModel.WarningMessage))
            {
                _warningMessageTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                _warningMessageTextBlock.Visibility = Visibility.Visible;
            }
        }

        private void propertyChanged_PasswordLength(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // nameof gives only the last segment, so this matches "PasswordLength" as raised by
            // UserSettings.
            if(!args.PropertyName.Equals(nameof(_viewModel.UserSettings.PasswordLength)))
            {
                return;
            }
            
            updatePasswordPlaceholder();
        }

        private void updatePasswordPlaceholder()
        {
            // -1 gives a fixed placeholder of four asterisks. Any other value repeats an asterisk
            // that many times; for example, 6 gives "******". 0, or a negative value other than
            // -1, gives empty text because the loop never runs.
            if(_viewModel.UserSettings.PasswordLength == -1)
            {
                _passwordPlaceolder.Text = "****";
                return;
            }
            
            var placeholder = "";

            for(var i = 0; i < _viewModel.UserSettings.PasswordLength; i++)
            {
                placeholder += "*";
            }

            _passwordPlaceolder.Text = placeholder;
        }

        #endregion
    }
}
