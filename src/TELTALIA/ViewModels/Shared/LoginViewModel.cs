/*
 * Drives the sign-in screen: it holds the email, password and confirmation fields and exposes
 * commands for logging in, registering a new account and requesting a password reset. Progress
 * goes to MessageText and problems go to WarningText. Each command clears both texts, runs its
 * local checks, shows a connecting message and calls AuthenticationService with success and error
 * callbacks that replace that message with the outcome. A confirmed login copies the server
 * response into XMLUserSettings keyed by email, saves them and hands them to IUserManager.
 * NavigateTo should run first, because it loads the languages and picks the default that a
 * successful login stores.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UnityEngine;

namespace TELTALIA.ViewModels.Shared
{
    public class LoginViewModel : BaseViewModel, INavigationAware
    {
        private readonly IHCVApplication application;
        private readonly ApplicationUtility applicationUtility;
        private readonly IWarningDialogPresenter warningDialogPresenter;
        private readonly ILogger logger;
        private readonly AuthenticationService authenticationService;
        private readonly IUserManager userManager;

        /// <summary>
        /// Navigation callback handed in by NavigateTo and kept for the lifetime of the view model.
        /// </summary>
        private Action<string, object[]> _requestNavigation;
        public string Email { get { return _email; } set { _email = value; NotifyPropertyChanged("Email"); } }
        public string Password { get { return _password; } set { _password = value; NotifyPropertyChanged("Password"); } }
        public string ConfirmPassword { get { return _confirmPassword; } set { _confirmPassword = value; NotifyPropertyChanged("ConfirmPassword"); } }
        public string WarningText { get { return _warningText; } set { _warningText = value; NotifyPropertyChanged("WarningText"); } }
        public string MessageText { get { return _messageText; } set { _messageText = value; NotifyPropertyChanged("MessageText"); } }
        public bool WaitingResponseFromServer { get { return _waitingResponseFromServer; } set { _waitingResponseFromServer = value; NotifyPropertyChanged("WaitingResponseFromServer"); } }
        public List<Language> SupportedLanguages { get { return _supportedLanguages; } set { _supportedLanguages = value; NotifyPropertyChanged("SupportedLanguages"); } }

        private List<Language> _supportedLanguages;
        /// <summary>
        /// Setting a language immediately loads its translations, before listeners are notified;
        /// because the setter reads Tag, it expects a non-null language.
        /// </summary>
        public Language SelectedLanguage { get { return _selectedLanguage; } set { _selectedLanguage = value; Localizator.LoadTranslation(_selectedLanguage.Tag); NotifyPropertyChanged("SelectedLanguage"); } }
        /// <summary>
        /// Pairs of account type and the label shown for it; filled once in the constructor and
        /// never changed afterwards.
        /// </summary>
        public List<Tuple<ApplicationType, string>> ApplicationTypeToRegister { get; private set; }
        public Tuple<ApplicationType, string> SelectedApplicationTypeToRegister { get { return _selectedApplicationTypeToRegister; } set { _selectedApplicationTypeToRegister = value; NotifyPropertyChanged("SelectedApplicationTypeToRegister"); } }
        /// <summary>
        /// Registration is refused until this is true; login and password reset ignore it.
        /// </summary>
        public bool ConfirmedNewsletterApproval { get { return _confirmedNewsletterApproval; } set { _confirmedNewsletterApproval = value; NotifyPropertyChanged("ConfirmedNewsletterApproval"); } }

        private Language _selectedLanguage;
        private string _email;
        private string _password;
        private string _confirmPassword;
        private string _warningText;
        private string _messageText;
        private bool _waitingResponseFromServer;
        private Tuple<ApplicationType, string> _selectedApplicationTypeToRegister;
        private bool _confirmedNewsletterApproval;

        public Localizator Localizator { get; set; }
        public ICommand ChangeContext { get; private set; }
        public ICommand LoginCommand { get; private set; }
        public ICommand ResetPasswordCommand { get; private set; }
        public ICommand RegisterCommand { get; private set; }

        public LoginViewModel(IHCVApplication application, Localizator localizator, ApplicationUtility applicationUtility, IWarningDialogPresenter warningDialogPresenter, ILogger logger, AuthenticationService authenticationService, IUserManager userManager)
        {
            this.application = application;
            this.Localizator = localizator;
            this.applicationUtility = applicationUtility;
            this.warningDialogPresenter = warningDialogPresenter;
            this.logger = logger;
            this.authenticationService = authenticationService;
            this.userManager = userManager;

            // ChangeContext and RegisterCommand use BaseCommand without a predicate, so they are
            // always available; login and reset go through RelayCommand with a can-execute check.
            ChangeContext = new BaseCommand(execute_changeContext);
            LoginCommand = new RelayCommand(execute_Login, canExecute_Login, this);
            ResetPasswordCommand = new RelayCommand(execute_ResetPassword, canExecute_ResetPassword);
            RegisterCommand = new BaseCommand(execute_Registration);
            // Desktop order is Coach first, then Player.
            ApplicationTypeToRegister = new List<Tuple<ApplicationType, string>>
            {
                new Tuple<ApplicationType, string>(ApplicationType.Coach, "COACH LIMITED"),
                new Tuple<ApplicationType, string>(ApplicationType.Player, "PLAYER"),
            };
            // On mobile the list is reversed, so Player comes first and becomes the default
            // selection below.
            if (application.IsMobileVersion)
            {
                ApplicationTypeToRegister = ApplicationTypeToRegister.AsEnumerable().Reverse().ToList();
            }

            // Preselects whichever entry is first after the optional reversal: Coach on desktop,
            // Player on mobile.
            SelectedApplicationTypeToRegister = ApplicationTypeToRegister.First();
        }

        /// <summary>
        /// Fields are left as they are here; NavigateTo resets them on the next visit instead.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            // The language list is expected to contain en_US, because the SelectedLanguage setter
            // reads Tag from whatever FirstOrDefault returns.
            _requestNavigation = requestNavigation;
            SupportedLanguages = Localizator.GetSupportedLanguages();
            SelectedLanguage = SupportedLanguages.FirstOrDefault(x => x.Tag == LanguageTag.en_US);

            // Empty strings rather than null, so canExecute_Login already passes after navigation.
            Email = "";
            Password = "";
            ConfirmPassword = "";
            WarningText = null;
            MessageText = null;
        }

        /// <summary>
        /// Clears the same input and feedback fields as NavigateTo, but leaves the language, the
        /// registration type and the newsletter flag untouched.
        /// </summary>
        private void execute_changeContext(object o)
        {
            Email = "";
            Password = "";
            ConfirmPassword = "";
            WarningText = null;
            MessageText = null;
        }

        /// <summary>
        /// Checks connectivity, loads the stored settings for the entered email and sends the
        /// credentials. Settings are saved and the login is requested only when the server reports
        /// a confirmed account.
        /// </summary>
        private void execute_Login(object o)
        {
            WarningText = null;
            MessageText = null;

            // Checked before anything else, so nothing is loaded or sent while offline.
            if (!applicationUtility.IsConnectionAviable())
            {
                WarningText = Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message_2");
                return;
            }

            // The value returned by SecurityHelper is what gets sent and stored; the typed text is
            // used later only for its length.
            string encryptedPassword = SecurityHelper.EncryptPasswordAsString(this._password);

            MessageText = Localizator.GetTranslationByKey("Connecting_To_Server_Message");
            XMLUserSettings userSettings = new XMLUserSettings(application);

            // Loads any settings stored earlier for this email, so a previous session id and
            // application type carry over into this attempt.
            userSettings.LoadUser(Email);

            // A new GUID is created only when none is stored. A saved id is reused on later logins
            // with the same email.
            if (userSettings.SessionId == null)
            {
                userSettings.SessionId = Guid.NewGuid().ToString();
            }

            // These are set before the server call, but they reach storage only through Save on
            // the confirmed-success path.
            userSettings.Email = Email;
            userSettings.Password = encryptedPassword;

            // The coach flag comes from the application type that LoadUser left in the settings,
            // not from the registration selection on this screen.
            authenticationService.VerifyCredentials(Email, encryptedPassword, userSettings.SessionId, Application.platform, userSettings.ApplicationType == ApplicationType.Coach,
            (response) => // on sucess
            {
                try
                {
                    MessageText = null;
                    // For an unconfirmed account nothing is saved and no login is requested; only
                    // the warning is shown.
                    if (response.AccountConfirmed)
                    {
                        // remember user credentials
                        userSettings.SelectedLanguageTag = SelectedLanguage.Tag;
                        // The server's AppVersion overwrites the stored type, so the coach flag
                        // sent on the next login follows it.
                        userSettings.ApplicationType = response.AppVersion;
                        userSettings.UserId = response.UserId;
                        userSettings.Permission = response.Permission;
                        userSettings.Email = Email;
                        userSettings.Password = encryptedPassword;
                        // Only the length of the typed password is kept, alongside the transformed
                        // value.
                        userSettings.PasswordLength = _password.Length;
                        userSettings.LastUserVerification = DateTime.Now;
                        userSettings.Organisations = new List<MemberInOrganisation>(response.Organisations);
                        userSettings.ExpirationDate = response.ExpirationDate;
                        userSettings.GlobalSponsorImages = response.GlobalSponsorImages;
                        // Saved before RequestLogIn, so the user manager receives settings that
                        // are already persisted.
                        userSettings.Save();

                        MessageText = null;

                        userManager.RequestLogIn(userSettings);
                    }
                    else
                    {
                        WarningText = Localizator.GetTranslationByKey("Confirm_Account_Message");
                    }
                }
                catch (Exception ex)
                {
                    // A fixed English text is shown instead of a translation, and the exception is
                    // logged with it.
                    WarningText = "Unexpected error during login.";
                    logger.LogError(ex, "Unexpected error during login");
                }
            },
            (errorCode) => // on error
            {
                MessageText = null;

                // Invalid email and invalid password show the same message, so the text does not
                // reveal which of the two failed.
                if (errorCode == AuthorizationUserError.InvalidEmail)
                {
                    WarningText = Localizator.GetTranslationByKey("Invalid_Email_Or_Password_Messge");
                }
                else if (errorCode == AuthorizationUserError.InvalidPassword)
                {
                    WarningText = Localizator.GetTranslationByKey("Invalid_Email_Or_Password_Messge");
                }
                else if (errorCode == AuthorizationUserError.ApplicationAlreadyInUse)
                {
                    WarningText = Localizator.GetTranslationByKey("Application_Already_In_Use_Error_Message");
                }
                else if (errorCode == AuthorizationUserError.DeviceAlreadyRegistered)
                {
                    // This case uses a fixed English text rather than a translation key.
                    WarningText = "Application already in use by another user on this device";
                }
                else if (errorCode == AuthorizationUserError.AccountExpired)
                {
                    WarningText = Localizator.GetTranslationByKey("Expired_Account_Error_Message");
                }
                else
                {
                    // Any error code not listed above falls through to the generic unknown-error
                    // text.
                    WarningText = Localizator.GetTranslationByKey("Unknown_Error_Message");
                }
            });
        }

        /// <summary>
        /// Only null is rejected; empty strings pass, so after NavigateTo the command stays enabled
        /// and empty credentials are left for the server to refuse.
        /// </summary>
        private bool canExecute_Login(object o)
        {
            if (Email != null && Password != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: newsletter consent,
        /// connectivity, email, both passwords present, passwords equal. Example: an offline user
        /// who has not ticked consent sees the newsletter warning, not the connection warning.
        /// </summary>
        private void execute_Registration(object o)
        {
            WarningText = null;
            MessageText = null;

            if (!ConfirmedNewsletterApproval)
            {
                WarningText = Localizator.GetTranslationByKey("Newsletter_Confirmation_Warning");
                return;
            }

            if (!applicationUtility.IsConnectionAviable())
            {
                WarningText = Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message_2");
                return;
            }

            if (string.IsNullOrEmpty(Email))
            {
                WarningText = Localizator.GetTranslationByKey("Enter_Valid_Email_Message");
                return;
            }

            // Missing and mismatched passwords share one message. Equals is an ordinal,
            // case-sensitive comparison, so "Abc" and "abc" are rejected as different.
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
            {
                WarningText = Localizator.GetTranslationByKey("Enter_A_Valid_Password_Message");
                return;
            }

            if (!Password.Equals(ConfirmPassword))
            {
                WarningText = Localizator.GetTranslationByKey("Enter_A_Valid_Password_Message");
                return;
            }

            MessageText = Localizator.GetTranslationByKey("Connecting_To_Server_Message");

            // Transformed only after validation; the comparison above uses the typed text.
            string encryptedPassword = SecurityHelper.EncryptPasswordAsString(this.Password);

            // Item1 of the selected pair is the account type sent to the server.
            authenticationService.RegisterUser(Email, encryptedPassword, SelectedApplicationTypeToRegister.Item1, (userId) => // on sucess
            {
                // Mobile shows the confirmation in a dialog and clears the message line; desktop
                // shows the same formatted text in MessageText, with the email filling {0}.
                if (application.IsMobileVersion)
                {
                    MessageText = null;
                    warningDialogPresenter.Show("", string.Format(Localizator.GetTranslationByKey("Sent_Confirmation_Email_Message"), Email));
                }
                else
                {
                    MessageText = string.Format(Localizator.GetTranslationByKey("Sent_Confirmation_Email_Message"), Email);
                }
            },
            (errorCode) => // on error
            {
                MessageText = null;

                // Two server errors get specific texts; any other code gets the generic one.
                if (errorCode == UserRegistrationError.InvalidEmail)
                {
                    WarningText = Localizator.GetTranslationByKey("Invalid_Email_Message_2");
                }
                else if (errorCode == UserRegistrationError.UserAlreadyExists)
                {
                    WarningText = Localizator.GetTranslationByKey("User_With_Email_Already_Exists_Message");
                }
                else
                {
                    WarningText = Localizator.GetTranslationByKey("Unknown_Error_Message_2");
                }
            });
        }

        /// <summary>
        /// Only checks that an email was entered. Unlike login and registration, connectivity is
        /// not tested first; any failure other than an unknown user shows the could-not-connect
        /// text.
        /// </summary>
        private void execute_ResetPassword(object o)
        {
            WarningText = null;
            MessageText = null;

            if (string.IsNullOrEmpty(Email))
            {
                WarningText = Localizator.GetTranslationByKey("Enter_Email_Adress_Message");
                return;
            }

            MessageText = Localizator.GetTranslationByKey("Connecting_To_Server_Message");

            authenticationService.ForgotPassword(Email, (string message) => // onSucess
            {
                MessageText = null;
                // The success notice is shown through WarningText, not MessageText.
                WarningText = Localizator.GetTranslationByKey("Recieving_Email_With_New_Password_Message");
            },
            (ForgotPasswordError errorCode) => // on error
            {
                MessageText = null;
                if (errorCode == ForgotPasswordError.UserDoesNotExists)
                {
                    WarningText = Localizator.GetTranslationByKey("User_With_Email_Does_Not_Exist");
                }
                else
                {
                    WarningText = Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message_2");
                }
            });
        }

        /// <summary>
        /// Always enabled; the empty-email case is handled inside execute_ResetPassword.
        /// </summary>
        private bool canExecute_ResetPassword(object o)
        {
            return true;
        }
    }
}
