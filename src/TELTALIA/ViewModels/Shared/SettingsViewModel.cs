/*
 * Binds the settings screen to IUserSettings. Each selection setter writes its value, saves at
 * once and notifies, while the getters look up the current item from the stored value. The
 * password fields are cleared on arrival and on departure. Commands hand their work to services
 * and dialogs, whose callbacks log out, store the new password hash or show a translated warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// The signed-in user's settings: language, sport mode, date format, package-list order and
    /// background colour (saved in the user settings at once), the club icon (synchronized), the
    /// password change, a synchronization on request, logging out, unregistering this device and
    /// deleting the account.
    /// </summary>
    public class SettingsViewModel : BaseViewModel, INavigationAware
    {
        private readonly IImagePicker _imagePicker;
        private readonly IBackgroundColorRepository _backgroundColorRepository;
        private readonly AccountManagmentService _accountManagmentService;
        private readonly IOptionDialogPresenter _optionDialog;
        private readonly IWarningDialogPresenter _warningDialog;
        private readonly SynchronizedUserSettings _synchronizedUserSettings;
        private readonly ILogger _logger;
        private readonly IUserManager _userManager;
        private readonly SynchronizationDialog _synchronizationDialog;

        /// <summary>
        /// Built once from EnumUtilities; SelectedSportMode finds its item here by value.
        /// </summary>
        protected List<EnumItem<SportMode>> _sportModes;
        protected Action<string, object[]> _requestNavigation;

        private string _password;
        private string _newPassword;
        private string _confirmPassword;
        private string _warningMessage;

        public IUserSettings UserSettings { get; private set; }
        public Localizator Localizator { get; private set; }

        public List<Language> SupportedLanguages { get; private set; }
        public List<EnumItem<SportMode>> SportModes => _sportModes;
        /// <summary>
        /// SelectedDateFormat stores one of these strings as it is.
        /// </summary>
        public List<string> DateFormats => Const.SupportedDateFormats;
        public List<EnumItem<PackageListOrder>> PackageListOrders { get; private set; }
        public List<AppBackgroundColor> BackgroundColors { get; private set; }

        public ICommand ChangePasswordCommand { get; private set; }
        public ICommand SynchronizeCommand { get; private set; }
        public ICommand LogOutCommand { get; private set; }
        public ICommand ChangeClubIconCommand { get; private set; }
        public ICommand UnregisterDeviceCommand { get; private set; }
        public ICommand DeleteAccountCommand { get; private set; }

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
            // Looked up on every get from the stored id, so it always reflects what UserSettings
            // holds.
            get { return _backgroundColorRepository.GetById(UserSettings.AppBackgroundId); }
            set
            {
                // A null choice is stored as 0, then saved at once.
                UserSettings.AppBackgroundId = value?.Id ?? 0;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedBackgroundColor));
            }
        }

        public Language SelectedLanguage
        {
            // Matches the stored language tag against the supported languages; an unknown tag
            // gives null.
            get { return Localizator.GetSupportedLanguages().FirstOrDefault(x => x.Tag == UserSettings.SelectedLanguageTag); }
            set
            {
                // The translation is loaded before the tag is saved, so the texts switch as soon
                // as a language is chosen; the setter expects a non-null language.
                Localizator.LoadTranslation(value.Tag);
                UserSettings.SelectedLanguageTag = value.Tag;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedLanguage));
            }
        }

        public EnumItem<SportMode> SelectedSportMode
        {
            // Null when the stored mode has no item in the list.
            get { return _sportModes.FirstOrDefault(x => x.Value == UserSettings.SportMode); }
            set
            {
                UserSettings.SportMode = value.Value;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedSportMode));
            }
        }

        /// <summary>
        /// One of DateFormats; the PDFs print their dates in it.
        /// </summary>
        public string SelectedDateFormat
        {
            get { return UserSettings.DateFormat; }
            set
            {
                UserSettings.DateFormat = value;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedDateFormat));
            }
        }

        public EnumItem<PackageListOrder> SelectedPackageListOrder
        {
            // The same lookup as SelectedSportMode, over PackageListOrders.
            get { return PackageListOrders.FirstOrDefault(x => x.Value == UserSettings.PackageListOrder); }
            set
            {
                UserSettings.PackageListOrder = value.Value;
                UserSettings.Save();
                NotifyPropertyChanged(nameof(SelectedPackageListOrder));
            }
        }

        public SettingsViewModel(IImagePicker imagePicker, IBackgroundColorRepository backgroundColorRepository, IUserSettings userSettings, IHCVApplication application,
            AccountManagmentService registrationService, IOptionDialogPresenter optionDialog, IWarningDialogPresenter warningDialog, IDataAccessSetup dataAccessSetup, IProgressPresenter progressPresenter,
            IOptionDialogPresenter dialogPresenter, SynchronizationService synchronizationService, ILogger logger, Localizator localizator, SynchronizedUserSettings synchronizedUserSettings, EnumUtilities enumUtilities,
            ITextInputDialogPresenter textInputDialogPresenter, IUserManager userManager, PeriodicSyncService periodicSyncService, SynchronizationDialog synchronizationDialog)
        {
            _imagePicker = imagePicker;
            _backgroundColorRepository = backgroundColorRepository;
            UserSettings = userSettings;
            _accountManagmentService = registrationService;
            _optionDialog = optionDialog;
            _warningDialog = warningDialog;
            _logger = logger;
            Localizator = localizator;
            _synchronizedUserSettings = synchronizedUserSettings;
            _userManager = userManager;
            _synchronizationDialog = synchronizationDialog;
            // Sport modes, languages, list orders and background colours are built once here and
            // stay fixed for the life of the view model.
            _sportModes = enumUtilities.GetEnumList<SportMode>();
            SupportedLanguages = localizator.GetSupportedLanguages();
            PackageListOrders = enumUtilities.GetEnumList<PackageListOrder>();
            BackgroundColors = backgroundColorRepository.GetAll().ToList();

            ChangePasswordCommand = new BaseCommand(execute_ChangePassword);
            // Synchronizing and logging out are handed to SynchronizationDialog and IUserManager.
            SynchronizeCommand = new BaseCommand(o => _synchronizationDialog.Show());
            LogOutCommand = new BaseCommand(o => _userManager.RequestLogOut());
            // The picker calls back with the chosen file's path; its bytes go to ClubIcon, whose
            // setter writes the file and records the row for synchronization.
            ChangeClubIconCommand = new BaseCommand(o => _imagePicker.Show(MediaType.Library, path => _synchronizedUserSettings.ClubIcon = File.ReadAllBytes(path)));
            UnregisterDeviceCommand = new BaseCommand(execute_UnregisterDevice);
            DeleteAccountCommand = new BaseCommand(execute_DeleteAccount);
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            // The navigation callback is kept for later requests, and the password fields and
            // warning are reset so nothing from a previous visit shows.
            _requestNavigation = requestNavigation;
            Password = "";
            NewPassword = "";
            ConfirmPassword = "";
            WarningMessage = null;
            // SelectedBackgroundColor has no backing field whose setter would notify, so views are
            // told here to read it again on each arrival.
            NotifyPropertyChanged(nameof(SelectedBackgroundColor));
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // Typed passwords are cleared on leaving as well.
            Password = "";
            NewPassword = "";
            ConfirmPassword = "";
            // Called last, so the fields are empty by the time navigation ends.
            navigationEnded();
        }

        /// <summary>
        /// The server checks the current password; both are sent hashed, as at login, and the new
        /// hash and length are kept once the server took it.
        /// </summary>
        private void execute_ChangePassword(object o)
        {
            // Any earlier warning is cleared before the checks.
            WarningMessage = null;

            // An empty new password or a mismatched confirmation, e.g. "abc" and "abd", stops here
            // without calling the server.
            if (string.IsNullOrEmpty(NewPassword) || NewPassword != ConfirmPassword)
            {
                WarningMessage = Localizator.GetTranslationByKey("Enter_A_Valid_Password_Message");
                return;
            }

            // Held in locals because the success callback runs later, when NewPassword may already
            // be different or cleared.
            var newPassword = NewPassword;
            var newPasswordHash = SecurityHelper.EncryptPasswordAsString(newPassword);
            // A null current password is hashed as an empty string.
            _accountManagmentService.ChangePassword(UserSettings.Email, SecurityHelper.EncryptPasswordAsString(Password ?? ""), newPasswordHash,
                response =>
                {
                    // The stored hash and the plain length are replaced only once the server
                    // accepts; then the fields are emptied.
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
                    // InvalidPassword gets the email-or-password message; every other error gets
                    // the general one.
                    WarningMessage = error == ChangePasswordError.InvalidPassword
                        ? Localizator.GetTranslationByKey("Invalid_Email_Or_Password_Messge")
                        : Localizator.GetTranslationByKey("Unknown_Error_Message");
                });
        }

        /// <summary>
        /// Frees this device (the session id the log-in sends) from the account, then logs out.
        /// </summary>
        private void execute_UnregisterDevice(object o)
        {
            // Passes the session id kept in the settings and Unity's runtime platform; a log-out
            // is requested only on success.
            _accountManagmentService.UnregisterDevice(UserSettings.SessionId, UnityEngine.Application.platform, () => _userManager.RequestLogOut(),
                (error, message) =>
                {
                    _logger.LogWarning("Device not unregistered: {error} {message}", error, message);
                    // A failure does not log out: the details are logged and a translated warning
                    // is shown.
                    _warningDialog.ShowTranslated("Unregister_Device_Title", "Unknown_Error_Message");
                });
        }

        /// <summary>
        /// Once the user confirms, the account is deleted on the server and the user logged out.
        /// </summary>
        private void execute_DeleteAccount(object o)
        {
            // The deletion runs only from the confirmation callback, the last argument; the title,
            // message and button texts are translated first.
            _optionDialog.Show(Localizator.GetTranslationByKey("Delete_Account_Title"), Localizator.GetTranslationByKey("Delete_Account_Message"),
                Localizator.GetTranslationByKey("Yes_Text"), Localizator.GetTranslationByKey("No_Text"), () =>
                {
                    // On success the user is logged out; a failure is logged and shown, and the
                    // user stays signed in.
                    _accountManagmentService.DeleteUser(() => _userManager.RequestLogOut(), (code, message) =>
                    {
                        _logger.LogWarning("Account not deleted: {code} {message}", code, message);
                        _warningDialog.ShowTranslated("Delete_Account_Title", "Unknown_Error_Message");
                    });
                });
        }
    }
}
