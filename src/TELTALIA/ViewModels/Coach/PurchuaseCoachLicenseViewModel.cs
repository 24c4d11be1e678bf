/*
 * Runs a two-page sales screen for the coach license: a first page, and a learn-more page from
 * which the purchase can be started. NavigateTo resets the screen to the first page, builds the
 * price texts from the configured price and picks the title. Buy verifies the stored credentials
 * first. If the returned expiration date has passed, it buys through the in-app store, or opens a
 * sales web page when the platform has no store. Otherwise it warns that the account is already
 * active and stores that date. After a store purchase the credentials are verified again to save
 * the new expiration date.
 */
using System;
using System.Windows.Input;

using GALLANIX.MVVM;
using GALLANIX.Localization;

using TELTALIA.DataAccess;
using TELTALIA.Models;
using Serilog;
using UnityEngine;

namespace TELTALIA.ViewModels.Coach
{
    public class PurchuaseCoachLicenseViewModel : BaseViewModel
    {
        /// <summary>
        /// Stored by NavigateTo and called by Discard and by the Buy paths, so NavigateTo must run
        /// before any command.
        /// </summary>
        private Action<string, object[]> _navigateAway;
        public string PriceText 
        { 
            get
            {
                return priceText;
            }
            set
            {
                priceText = value;
                NotifyPropertyChanged(nameof(PriceText));
            }
        }

        public string PriceLongText
        {
            get
            {
                return priceLongText;
            }
            set
            {
                priceLongText = value;
                NotifyPropertyChanged(nameof(PriceLongText));
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                NotifyPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// All four can-execute checks read this value, so the current page alone decides which
        /// commands are enabled.
        /// </summary>
        public Page CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
                NotifyPropertyChanged(nameof(CurrentPage));
            }
        }
        public Localizator Localizator { get; set; }
        public Configuration Configuration { get { return _applicationConfiguration; } }

        public ICommand DiscardCommand { get; private set; }
        public ICommand GoToLearnMorePageCommand { get; private set; }
        public ICommand BackToFirstPageCommand { get; private set; }
        public ICommand BuyCommand { get; private set; }

        private string priceText;
        private string priceLongText;
        private string title;
        private Page currentPage;
        private Configuration _applicationConfiguration;

        private readonly IInAppPurchaseStore _inAppStore;
        private readonly IUserSettings _userSettings;
        private readonly IWarningDialogPresenter _warningPresenter;
        private readonly IProgressPresenter _progressPresenter;
        private readonly AccountManagmentService _registrationService;
        private readonly AuthenticationService _authenticationService;

        /// <summary>
        /// On FirstPage only GoToLearnMorePage and Discard can run; on LearnMorePage, Buy,
        /// BackToFirstPage and Discard can run.
        /// </summary>
        public enum Page
        {
            FirstPage,
            LearnMorePage,
        };

        public PurchuaseCoachLicenseViewModel(
            Localizator localizator, 
            Configuration applicationConfiguration, 
            IInAppPurchaseStore inAppPurchuaseStore, 
            IUserSettings userSettings, 
            IWarningDialogPresenter warningPresenter, 
            IProgressPresenter progressPresenter, 
            AccountManagmentService registrationService, 
            AuthenticationService authenticationService)
        {
            Localizator = localizator;
            _applicationConfiguration = applicationConfiguration;
            _inAppStore = inAppPurchuaseStore;
            _userSettings = userSettings;
            _warningPresenter = warningPresenter;
            _progressPresenter = progressPresenter;
            _registrationService = registrationService;
            _authenticationService = authenticationService;
            BuyCommand = new RelayCommand(execute_Buy, canExecute_Buy, this);
            DiscardCommand = new RelayCommand(execute_Discard, canExecute_Discard, this);
            GoToLearnMorePageCommand = new RelayCommand(execute_GoToLearnMorePage, canExecute_GoToLearnMorePage, this);
            BackToFirstPageCommand = new RelayCommand(execute_BackToFirstPage, canExecute_BackToFirstPage, this);
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _navigateAway = navigateAway;
            // Every visit starts again on the first page, whatever page was shown last time.
            CurrentPage = Page.FirstPage;
            // The translated text is used as a composite format string, with CoachVersionPrice as
            // its first argument.
            PriceText = string.Format(Localizator.GetTranslationByKey("Sales_Screen_Price_Text"), _applicationConfiguration.CoachVersionPrice);
            PriceLongText = string.Format(Localizator.GetTranslationByKey("Sales_Screen_Price_Long_Text"), _applicationConfiguration.CoachVersionPrice);
            // Exactly one parameter is taken as the title, and "as string" gives null if it is not
            // a string. For example, NavigateTo(cb, "Upgrade") sets Title to "Upgrade", while no
            // parameters or two parameters give the default title.
            if (parameters.Length == 1)
            {
                Title = parameters[0] as string;
            }
            else
            {
                Title = Localizator.GetTranslationByKey("Sales_Screen_Default_Title");
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Leaving is never refused: the callback runs at once.
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        void execute_Buy(object o)
        {
            // The progress dialog is shown before verification starts, and both the success and
            // the failure callbacks close it first.
            _progressPresenter.Show(
                Localizator.GetTranslationByKey("Subscription_Purchase_In_Progress_Title"),
                Localizator.GetTranslationByKey("Subscription_Purchase_Account_Verification_In_Progress"));

            VerifyCredentials(
                data => 
                { 
                    _progressPresenter.Close();
                    // The server's date is compared with the local clock. An expiration of
                    // yesterday leads to the purchase path; one of tomorrow leads to the
                    // already-active warning.
                    if (data.ExpirationDate < DateTime.Now)
                    {
                        // Without a store, an external page is opened and the method returns
                        // without navigating, so the user stays on this screen.
                        if (!_inAppStore.SupportsInAppStore)
                        {
                            Application.OpenURL("https://sales.example/pricing/");
                            return;
                        }

                        // After a completed purchase the screen is left at once, and the new
                        // expiration date is fetched and saved afterwards.
                        _inAppStore.BuySubscription(() => 
                        {
                            _navigateAway("AnyView", null);
                            updateExpirationDateAfterPurchase();
                        });
                    }
                    else
                    {
                        // The action passed with the warning copies the server's expiration date
                        // into the settings and leaves the screen.
                        _warningPresenter.Show(
                            Localizator.GetTranslationByKey("Subscription_Purchase_User_Already_Has_Coach_Account_Ttitle"),
                            Localizator.GetTranslationByKey("Subscription_Purchase_User_Already_Has_Coach_Account_Message"),
                            () => 
                            { 
                                _userSettings.ExpirationDate = data.ExpirationDate;
                                _userSettings.Save();
                                _navigateAway("AnyView", null);
                            }
                        );
                    }
                },
                error =>
                {
                    // On failure the user stays on this screen, and nothing in the settings
                    // changes.
                    _progressPresenter.Close();
                    _warningPresenter.Show(
                        Localizator.GetTranslationByKey("Subscription_Purchase_Account_Verification_Failure_Title"),
                        Localizator.GetTranslationByKey("Subscription_Purchase_Account_Verification_Failure_Message")
                    );
                }
            );
        }

        bool canExecute_Buy(object o)
        {
            return CurrentPage == Page.LearnMorePage;
        }

        void execute_Discard(object o)
        {
            // Discard leaves unconditionally, since its can-execute check always returns true.
            _navigateAway("AnyView", new object[0]);
        }

        bool canExecute_Discard(object o)
        {
            return true;
        }

        void execute_GoToLearnMorePage(object o)
        {
            CurrentPage = Page.LearnMorePage;
        }

        bool canExecute_GoToLearnMorePage(object o)
        {
            return CurrentPage == Page.FirstPage;
        }

        void execute_BackToFirstPage(object o)
        {
            CurrentPage = Page.FirstPage;
        }

        bool canExecute_BackToFirstPage(object o)
        {
            return CurrentPage == Page.LearnMorePage;
        }

        /// <summary>
        /// Errors are ignored here, so if verification fails the settings keep the previous
        /// expiration date.
        /// </summary>
        void updateExpirationDateAfterPurchase()
        {
            VerifyCredentials(
                data => 
                {
                    _userSettings.ExpirationDate = data.ExpirationDate;
                    _userSettings.Save();
                },
                error =>
                {
                }
            );
        }

        /// <summary>
        /// Sends the stored email, password and session id string, the current Unity platform, and
        /// whether the application type is Coach. Buy and the post-purchase refresh both use it.
        /// </summary>
        void VerifyCredentials(Action<AuthorizationResponseData> onSuccess, Action<AuthorizationUserError> onFail)
        {
            _authenticationService.VerifyCredentials(
                _userSettings.Email, 
                _userSettings.Password, 
                _userSettings.SessionId.ToString(), 
                Application.platform, 
                _userSettings.ApplicationType == ApplicationType.Coach, 
                onSuccess,
                onFail
            );
        }
    }
}
