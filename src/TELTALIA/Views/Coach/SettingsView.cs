/*
 * Hosts a settings screen built from a XAML layout and bound to a settings view model, mirroring
 * three password boxes to the view model in both directions through paired event handlers. It
 * shows the club icon from the synchronized user settings as a texture, falling back to a default
 * Viewbox, and refreshes it when that setting changes. NavigateTo plays show storyboards after
 * forwarding to the view model, while NavigateFrom plays a hide storyboard and reports completion
 * only when it finishes. A masked placeholder text follows the stored password length.
 */
using NoesisExtensions.Utilities;
using TELTALIA.ViewModels.Shared;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using System;
using System.ComponentModel;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using UnityEngine;
using TELTALIA.DataAccess;

namespace TELTALIA.Views.Coach
{
    public class SettingsView : NoesisUserControl, INavigationAware
    {
        private readonly SettingsViewModel _viewModel;
        private readonly SynchronizedUserSettings _synchronizedUserSettings;

        private Storyboard _hideAnimation;
        private Storyboard _showAnimation;
        private Storyboard _hideResetPasswordContainer;

        private PasswordBox _currentPasswordBox;
        private PasswordBox _newPasswordBox;
        private PasswordBox _confirmPasswordBox;

        private TextBlock _warningMessageTextBlock;
        private TextBox _passwordPlaceholder;

        private Border _imageBorder;
        private Image _clubIcon;
        private Viewbox _clubIconDefault;
        private Texture2D _texture;
        private Action _navigationEnded;

        /// <summary>
        /// Leaves _viewModel and _synchronizedUserSettings unset and loads no XAML.
        /// </summary>
        public SettingsView()
        {

        }

        /// <summary>
        /// Marks this overload as the one ActivatorUtilities picks when the view is created through
        /// dependency injection.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public SettingsView(SettingsViewModel viewModel, SynchronizedUserSettings synchronizedUserSettings)
        {
            _viewModel = viewModel;
            _synchronizedUserSettings = synchronizedUserSettings;

            // Fields are assigned before the XAML loads, so OnInitialized can read them.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/SettingsView.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            // One texture is created and reused; each LoadImage call replaces its contents and
            // size with the decoded icon.
            if (_texture == null)
            {
                _texture = new Texture2D(1, 1);
            }

            // These storyboards are looked up by key in the children's resources and are used
            // later by NavigateTo and NavigateFrom.
            _showAnimation = this.FindResourceInChildren<Storyboard>("ShowAnimation");
            _hideAnimation = this.FindResourceInChildren<Storyboard>("HideAnimation");
            _hideResetPasswordContainer = this.FindResourceInChildren<Storyboard>("HideResetPasswordContainer");

            _clubIcon = FindName("ClubIcon") as Image;
            _clubIconDefault = FindName("ClubIconDefault") as Viewbox;

            _currentPasswordBox = FindName("CurrentPasswordBox") as PasswordBox;
            _newPasswordBox = FindName("NewPasswordBox") as PasswordBox;
            _confirmPasswordBox = FindName("ConfirmPasswordBox") as PasswordBox;

            _warningMessageTextBlock = FindName("WarningMessageTextBlock") as TextBlock;
            _passwordPlaceholder = FindName("PasswordPlaceholder") as TextBox;
            _imageBorder = FindName("ImageBorder") as Border;

            // Each box is seeded from the view model before its PasswordChanged handler is
            // attached, so the seed value is not written back into the view model.
            _currentPasswordBox.Password = _viewModel.Password;
            _viewModel.PropertyChanged += propertyChanged_Password;
            _currentPasswordBox.PasswordChanged += currentPasswrodBox_PasswordChanged;

            _newPasswordBox.Password = _viewModel.NewPassword;
            _viewModel.PropertyChanged += propertyChanged_NewPassword;
            _newPasswordBox.PasswordChanged += newPasswrodBox_PasswordChanged;

            _confirmPasswordBox.Password = _viewModel.ConfirmPassword;
            _viewModel.PropertyChanged += propertyChanged_ConfirmPassword;
            _confirmPasswordBox.PasswordChanged += confirmPasswrodBox_PasswordChanged;

            _viewModel.PropertyChanged += propertyChanged_WarningMessage;

            // Covers the icon already present at load; later changes arrive through
            // propertyChanged_ClubIcon, subscribed below.
            if (_synchronizedUserSettings.ClubIcon != null)
            {
                _clubIconDefault.Visibility = Visibility.Collapsed;
                _texture.LoadImage(_synchronizedUserSettings.ClubIcon);
                var imageSource = new TextureSource(_texture);
                _clubIcon.Source = imageSource;
            }

            // The placeholder is filled once here and again whenever PasswordLength changes.
            updatePasswordPlaceholder();
            _viewModel.PropertyChanged += propertyChanged_SelectedBackgroundColor;
            _viewModel.UserSettings.PropertyChanged += propertyChanged_PasswordLength;
            _synchronizedUserSettings.PropertyChanged += propertyChanged_ClubIcon;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The incoming parameters are not forwarded; the view model receives null. The
        /// reset-password container is hidden each time the view is shown.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _viewModel.NavigateTo(navigationRequest, null);
            _hideResetPasswordContainer.Begin();
            _showAnimation.Begin();
        }

        /// <summary>
        /// Leaves at once, with no confirmation step.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        /// <summary>
        /// The view model gets an empty callback, so the caller's navigationEnded runs only after
        /// the hide animation completes. The Completed handler is attached per call and removed in
        /// onAnimationCompleted, so repeated navigations don't stack subscriptions.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            _navigationEnded = navigationEnded;
            _viewModel.NavigateFrom(() => { });
            _hideAnimation.Completed += onAnimationCompleted;
            _hideAnimation.Begin();
        }

        private void propertyChanged_ClubIcon(object sender, PropertyChangedEventArgs args)
        {
            // Only ClubIcon changes are handled; _clubIcon is null if the Image element was not
            // found in the layout.
            if (!args.PropertyName.Equals(nameof(SynchronizedUserSettings.ClubIcon))) return;
            if (_clubIcon == null) return;
            // With no icon, the image is cleared and the default Viewbox is shown. When an icon is
            // present, the default Viewbox is collapsed.
            if (_synchronizedUserSettings.ClubIcon == null)
            {
                _clubIconDefault.Visibility = Visibility.Visible;
                _clubIcon.Source = null;
            }

            // Same load path as OnInitialized: decode into the shared texture, then wrap it in a
            // new TextureSource.
            if (_synchronizedUserSettings.ClubIcon != null)
            {
                _clubIconDefault.Visibility = Visibility.Collapsed;
                _texture.LoadImage(_synchronizedUserSettings.ClubIcon);
                var imageSource = new TextureSource(_texture);
                _clubIcon.Source = imageSource;
            }
        }

        private void propertyChanged_SelectedBackgroundColor(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(_viewModel.SelectedBackgroundColor))) return;
            if (_viewModel.SelectedBackgroundColor != null)
            {
                // Builds a new brush from the selected colour's R, G and B components; a null
                // selection leaves the previous background in place.
                _imageBorder.Background = new SolidColorBrush(ColorFactory.FromRgb(_viewModel.SelectedBackgroundColor.R, _viewModel.SelectedBackgroundColor.G, _viewModel.SelectedBackgroundColor.B));
            }
        }

        /// <summary>
        /// Four handlers share the view model's PropertyChanged event, so each one filters on its
        /// own property name and ignores the rest.
        /// </summary>
        private void propertyChanged_Password(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(_viewModel.Password))) return;
            _currentPasswordBox.Password = _viewModel.Password;
        }

        /// <summary>
        /// Box-to-view-model half of the password mirror; propertyChanged_Password is the reverse
        /// half.
        /// </summary>
        private void currentPasswrodBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = _currentPasswordBox.Password;
        }

        private void propertyChanged_NewPassword(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(_viewModel.NewPassword))) return;
            _newPasswordBox.Password = _viewModel.NewPassword;
        }

        /// <summary>
        /// Copies the new password box's text into the view model's NewPassword.
        /// </summary>
        private void newPasswrodBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.NewPassword = _newPasswordBox.Password;
        }

        private void propertyChanged_ConfirmPassword(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(_viewModel.ConfirmPassword))) return;
            _confirmPasswordBox.Password = _viewModel.ConfirmPassword;
        }

        /// <summary>
        /// Copies the confirm password box's text into the view model's ConfirmPassword.
        /// </summary>
        private void confirmPasswrodBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.ConfirmPassword = _confirmPasswordBox.Password;
        }

        private void propertyChanged_WarningMessage(object sender, PropertyChangedEventArgs args)
        {
            // Only the text block's visibility is set here; the message text itself is not
            // assigned in this class.
            if (!args.PropertyName.Equals(nameof(_viewModel.WarningMessage))) return;
            // The warning text block is collapsed when the message is null or empty, and visible
            // when a message is present.
            if (string.IsNullOrEmpty(_viewModel.WarningMessage))
            {
                _warningMessageTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                _warningMessageTextBlock.Visibility = Visibility.Visible;
            }
        }
        private void propertyChanged_PasswordLength(object sender, PropertyChangedEventArgs args)
        {
            // Listens on UserSettings rather than the view model, since PasswordLength lives
            // there.
            if (!args.PropertyName.Equals(nameof(_viewModel.UserSettings.PasswordLength))) return;
            updatePasswordPlaceholder();
        }

        private void onAnimationCompleted(object sender, Noesis.EventArgs args)
        {
            // Unsubscribing first keeps the next NavigateFrom from receiving this completion
            // twice.
            _hideAnimation.Completed -= onAnimationCompleted;
            if (_navigationEnded != null)
            {
                _navigationEnded();
            }
        }

        private void updatePasswordPlaceholder()
        {
            // A length of -1 shows a fixed four-star text instead of one built from the length.
            if (_viewModel.UserSettings.PasswordLength == -1)
            {
                _passwordPlaceholder.Text = "****";
                return;
            }

            var s = "";

            // One star per character: length 3 gives "***", length 0 gives an empty string, and
            // any other negative value skips the loop and also gives an empty string.
            for (var i = 0; i < _viewModel.UserSettings.PasswordLength; i++)
            {
                s += "*";
            }

            _passwordPlaceholder.Text = s;
        }
    }
}
