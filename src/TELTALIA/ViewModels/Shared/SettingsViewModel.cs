using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Models;
using TELTALIA.Services;
using TELTALIA.Utilities;
using Microsoft.Extensions.Logging;
using SqliteExtensions.Synchronization;

namespace TELTALIA.ViewModels.Shared
{
    /// <summary>
    /// The signed-in user's settings: language, sport mode and background colour (saved in the
    /// user settings at once), the password change, a synchronization on request, and logging out.
    /// </summary>
    public class SettingsViewModel : BaseViewModel, INavigationAware
    {
        private readonly IBackgroundColorRepository _backgroundColorRepository;
        private readonly AccountManagmentService _accountManagmentService;
        private readonly ILogger _logger;
        private readonly IUserManager _userManager;
        private readonly SynchronizationDialog _synchronizationDialog;

        protected List<EnumItem<SportMode>> _sportModes;

        private string _password;
        private string _newPassword;
        private string _confirmPassword;
        private string _warningMessage;
        private AppBackgroundColor _selectedBackgroundColor;

        public IUserSettings UserSettings { get; private set; }
        public Localizator Localizator { get; private set; }

        public ICommand ChangePasswordCommand { get; private set; }
        public ICommand SynchronizeCommand { get; private set; }
        public ICommand LogOutCommand { get; private set; }

        /// <summary>
        /// Setters notify only on a real change: the views write each password box back here, and
        /// the notification writes it into the box again.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                NotifyPropertyChanged(nameof(Password));
            }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                if (_newPassword == value) return;
                _newPassword = value;
                NotifyPropertyChanged(nameof(NewPassword));
            }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                if (_confirmPassword == value) return;
                _confirmPassword = value;
                NotifyPropertyChanged(nameof(ConfirmPassword));
            }
        }

        public string WarningMessage
        {
            get { return _warningMessage; }
            private set
            {
                _warningMessage = value;
                NotifyPropertyChanged(nameof(WarningMessage));
            }
        }

        /// <summary>
        /// Null for the default background (id 0).
        /// </summary>
        public AppBackgroundColor SelectedBackgroundColor
        {
            get { return _selectedBackgroundColor; }
            private set
            {
                _selectedBackgroundColor = value;
                NotifyPropertyChanged(nameof(SelectedBackgroundColor));
            }
        }

        public Language SelectedLanguage
        {
            get { return Localizator.GetSupportedLanguages().FirstOrDefault(x => x.Tag == UserSettings.SelectedLanguageTag); }
            set
            {
                Localizator.LoadTranslation(value.Tag);
                UserSettings.SelectedLanguageTag = value.Tag;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedLanguage));
            }
        }

        public EnumItem<SportMode> SelectedSportMode
        {
            get { return _sportModes.FirstOrDefault(x => x.Value == UserSettings.SportMode); }
            set
            {
                UserSettings.SportMode = value.Value;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedSportMode));
            }
        }

        public SettingsViewModel(IImagePicker imagePicker, IBackgroundColorRepository backgroundColorRepository, IUserSettings userSettings, IHCVApplication application,
            AccountManagmentService registrationService, IOptionDialogPresenter optionDialog, IWarningDialogPresenter warningDialog, IDataAccessSetup dataAccessSetup, IProgressPresenter progressPresenter,
            IOptionDialogPresenter dialogPresenter, SynchronizationService synchronizationService, ILogger logger, Localizator localizator, SynchronizedUserSettings synchronizedUserSettings, EnumUtilities enumUtilities,
            ITextInputDialogPresenter textInputDialogPresenter, IUserManager userManager, PeriodicSyncService periodicSyncService, SynchronizationDialog synchronizationDialog)
        {
            _backgroundColorRepository = backgroundColorRepository;
            UserSettings = userSettings;
            _accountManagmentService = registrationService;
            _logger = logger;
            Localizator = localizator;
            _userManager = userManager;
            _synchronizationDialog = synchronizationDialog;
            _sportModes = enumUtilities.GetEnumList<SportMode>();

            ChangePasswordCommand = new BaseCommand(execute_ChangePassword);
            SynchronizeCommand = new BaseCommand(o => _synchronizationDialog.Show());
            LogOutCommand = new BaseCommand(o => _userManager.RequestLogOut());
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            Password = "";
            NewPassword = "";
            ConfirmPassword = "";
            WarningMessage = null;
            SelectedBackgroundColor = _backgroundColorRepository.GetById(UserSettings.AppBackgroundId);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            Password = "";
            NewPassword = "";
            ConfirmPassword = "";
            navigationEnded();
        }

        /// <summary>
        /// The server checks the current password; both are sent hashed, as at login, and the new
        /// hash and length are kept once the server took it.
        /// </summary>
        private void execute_ChangePassword(object o)
        {
            WarningMessage = null;

            if (string.IsNullOrEmpty(NewPassword) || NewPassword != ConfirmPassword)
            {
                WarningMessage = Localizator.GetTranslationByKey("Enter_A_Valid_Password_Message");
                return;
            }

            var newPassword = NewPassword;
            var newPasswordHash = SecurityHelper.EncryptPasswordAsString(newPassword);
            _accountManagmentService.ChangePassword(UserSettings.Email, SecurityHelper.EncryptPasswordAsString(Password ?? ""), newPasswordHash,
                response =>
                {
                    UserSettings.Password = newPasswordHash;
                    UserSettings.PasswordLength = newPassword.Length;
                    UserSettings.Save();
                    Password = "";
                    NewPassword = "";
                    ConfirmPassword = "";
                },
                error =>
                {
                    _logger.LogWarning("Password not changed: {error}", error);
                    WarningMessage = error == ChangePasswordError.InvalidPassword
                        ? Localizator.GetTranslationByKey("Invalid_Email_Or_Password_Messge")
                        : Localizator.GetTranslationByKey("Unknown_Error_Message");
                });
        }
    }
}
