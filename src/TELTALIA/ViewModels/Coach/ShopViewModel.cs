/*
 * Presents the drill-store articles and runs their purchase. NavigateTo fetches the full catalog,
 * then the articles available to the user, and builds ArticleViewModel entries whose bought and
 * available flags decide what BuyCommand allows. Buying re-checks ownership with the server first.
 * It then reports an existing purchase, opens the web shop, reports an uninitialized store, or
 * starts an in-app purchase. The callbacks handed to the dialog and the store call
 * SetSelectedArticleAsBought, which sets both flags and refreshes BuyCommand.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.UI;
using TELTALIA.Utilities;
using System.Windows.Input;
using TELTALIA.Models;
using System.Collections.Generic;
using TELTALIA.DataAccess;
using System.Linq;
using System;

namespace TELTALIA.ViewModels.Coach
{
    public class ShopViewModel : BaseViewModel, INavigationAware
    {
        private readonly ShopService _shopService;
        private readonly IInAppPurchaseStore _inAppStore;
        private readonly IWarningDialogPresenter _warningDialogPresenter;
        private readonly IProgressPresenter _progressPresenter;

        private List<ArticleViewModel> _articles;
        private ArticleViewModel _selectedArticle;
        private string _warningMessage;

        public List<ArticleViewModel> Articles
        {
            get { return _articles; }
            set { _articles = value; NotifyPropertyChanged(nameof(Articles)); }
        }
        public ArticleViewModel SelectedArticle
        {
            get { return _selectedArticle; }
            set { _selectedArticle = value; NotifyPropertyChanged(nameof(SelectedArticle)); }
        }
        public string WarningMessage
        {
            get { return _warningMessage; }
            set
            {
                _warningMessage = value;
                NotifyPropertyChanged(nameof(WarningMessage));
            }
        }
        public IUserSettings UserSettings { get; private set; }
        public Localizator Localizator { get; private set; }

        public ICommand OpenPackagePurchuaseCommand { get; private set; }
        public RelayCommand BuyCommand { get; private set; }

        public ShopViewModel(
            ShopService shopService,
            Localizator localizator,
            IInAppPurchaseStore inAppPurchaseStoreListener,
            IUserSettings userSettings,
            IWarningDialogPresenter warningDialogPresenter,
            IProgressPresenter progressPresenter)
        {
            _shopService = shopService;
            Localizator = localizator;
            _inAppStore = inAppPurchaseStoreListener;
            UserSettings = userSettings;
            _warningDialogPresenter = warningDialogPresenter;
            _progressPresenter = progressPresenter;
            // RelayCommand pairs execute_Buy with canExecute_Buy; SetSelectedArticleAsBought calls
            // UpdateCanExecute so the button is re-evaluated after a purchase.
            BuyCommand = new RelayCommand(execute_Buy, canExecute_Buy, this);
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            // Maps the user's right to an application type: Coach gives Coach, while Player,
            // ExpiredCoach and any other right give Player.
            ApplicationType applicationType;
            switch (UserSettings.UserRight)
            {
                case UserRight.Player:
                    applicationType = ApplicationType.Player;
                    break;
                case UserRight.Coach:
                    applicationType = ApplicationType.Coach;
                    break;
                case UserRight.ExpiredCoach:
                    applicationType = ApplicationType.Player;
                    break;
                default:
                    applicationType = ApplicationType.Player;
                    break;
            }

            _shopService.GetDrillStoreArticles(
                drillStoreArticles =>
                {
                    // Runs only after the catalog request succeeds, and asks with
                    // ApplicationType.Player whatever the user's right.
                    _shopService.GetAvailableDrillStoreArticles(
                        ApplicationType.Player,
                        avaiableArticles =>
                        {
                            // An expired coach sees the whole catalog, and an article is marked
                            // bought and available only when its Uid appears in the available
                            // list; catalog Uids 1, 2, 3 with available Uid 2 mark only article 2.
                            if (UserSettings.UserRight == UserRight.ExpiredCoach)
                            {
                                foreach (var article in drillStoreArticles)
                                {
                                    // Level names are replaced in place on the article objects
                                    // with their translations before the view models wrap them.
                                    article.Levels = article.Levels.Select(x => Localizator.GetTranslation(x)).ToArray();
                                }
                                Articles = drillStoreArticles.Select(x => new ArticleViewModel() { Article = x })
                                    .ToList();
                                SelectedArticle = Articles.FirstOrDefault();
                                var idOfArticlesBought = new HashSet<long>(avaiableArticles.Select(x => x.Uid));
                                foreach (var articleViewModel in Articles)
                                {
                                    articleViewModel.IsArticleBought = idOfArticlesBought.Contains(articleViewModel.Article.Uid);
                                    articleViewModel.IsAviable = idOfArticlesBought.Contains(articleViewModel.Article.Uid);
                                }
                            }
                            else
                            {
                                // Other users see only the available articles. An article is
                                // available when bought or free, so price 0 and not bought gives
                                // IsAviable true and IsArticleBought false.
                                foreach (var article in avaiableArticles)
                                {
                                    article.Levels = article.Levels.Select(x => Localizator.GetTranslation(x)).ToArray();
                                }
                                Articles = avaiableArticles.Select(x => new ArticleViewModel() { Article = x, IsArticleBought = x.Bought, IsAviable = x.Bought || x.Price == 0 }).ToList();
                                SelectedArticle = Articles.FirstOrDefault();
                            }
                        },
                        (code, message) =>
                        {
                            // Code 503 shows the could-not-connect text and any other code shows
                            // the server-error text; both request stages use the same mapping.
                            WarningMessage = code != 503
                            ? WarningMessage = Localizator.GetTranslationByKey("Server_Error_Message")
                            : Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message_2");
                        });
                },
                (code, message) =>
                {
                    WarningMessage = code != 503
                            ? WarningMessage = Localizator.GetTranslationByKey("Server_Error_Message")
                            : Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message_2");
                }
                );
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Both navigation callbacks are invoked at once, so nothing here holds back leaving
            // the screen.
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        private void execute_Buy(object o)
        {
            // The progress dialog stays open until the ownership check answers, and both callbacks
            // close it first.
            _progressPresenter.Show(
                Localizator.GetTranslationByKey("Package_Purchase_In_Progress_Title"),
                Localizator.GetTranslationByKey("Package_Purchase_In_Progress_Message")
                );
            // This check asks with UserSettings.ApplicationType, whereas NavigateTo asks with
            // ApplicationType.Player.
            _shopService.GetAvailableDrillStoreArticles(
                UserSettings.ApplicationType,
                availableDrillStoreArticles =>
                {
                    _progressPresenter.Close();
                    // An article counts as owned only when its Uid is in the list and Bought is
                    // true; the dialog receives SetSelectedArticleAsBought as its callback.
                    if (availableDrillStoreArticles.Any(x => x.Uid == SelectedArticle.Article.Uid && x.Bought) == true)
                    {
                        _warningDialogPresenter.Show(
                            Localizator.GetTranslationByKey("Package_Purchase_User_Already_Has_Package_Ttitle"),
                            Localizator.GetTranslationByKey("Package_Purchase_User_Already_Has_Package_Message"),
                            SetSelectedArticleAsBought
                            );
                    }
                    else if (_inAppStore.SupportsInAppStore == false)
                    {
                        // Without an in-app store, the purchase page is opened with the article's
                        // Uid in its address; nothing on this path marks the article bought.
                        UnityEngine.Application.OpenURL(string.Format("https://shop.example/web/drill-store/{0}", SelectedArticle.Article.Uid));
                    }
                    else if (_inAppStore.IsInitialized == false)
                    {
                        _warningDialogPresenter.Show("Store not available", "There was a problem during the store initialization. Restart the app and try again.");
                    }
                    else
                    {
                        // The store receives SetSelectedArticleAsBought as its callback.
                        _inAppStore.BuyArticle(SelectedArticle.Article, SetSelectedArticleAsBought);
                    }
                },
                (code, message) =>
                {
                    _progressPresenter.Close();
                    _warningDialogPresenter.Show(
                        Localizator.GetTranslationByKey("Package_Purchase_Error_While_Verifying_If_Package_Was_Already_Purchased_Title"),
                        Localizator.GetTranslationByKey("Package_Purchase_Error_While_Verifying_If_Package_Was_Already_Purchased_Message")
                        );
                }
                );
        }

        /// <summary>
        /// Buying needs a Coach right, a selected article, a non-zero price and an article not
        /// already available, plus the store's CanBuyArticle approval when an in-app store exists.
        /// A free article, or an ExpiredCoach user, always disables the button.
        /// </summary>
        private bool canExecute_Buy(object o)
        {
            if (UserSettings.UserRight != UserRight.Coach)
            {
                return false;
            }
            if (SelectedArticle == null)
            {
                return false;
            }
            if (SelectedArticle.Article.Price == 0)
            {
                return false;
            }
            if (SelectedArticle.IsAviable)
            {
                return false;
            }
            if (_inAppStore.SupportsInAppStore && !_inAppStore.CanBuyArticle(SelectedArticle.Article))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Setting IsAviable makes canExecute_Buy return false, so the UpdateCanExecute call
        /// disables buying the same article again.
        /// </summary>
        void SetSelectedArticleAsBought()
        {
            SelectedArticle.IsArticleBought = true;
            SelectedArticle.IsAviable = true;
            BuyCommand.UpdateCanExecute();
        }

        /// <summary>
        /// Wraps one Article for the list. IsArticleBought records ownership, and IsAviable marks
        /// an article that can be used without buying, which also blocks buying it.
        /// </summary>
        public class ArticleViewModel : BaseViewModel
        {
            private Article _article;
            private bool _isArticleBought;
            private bool _isAvailable;

            public Article Article
            {
                get { return _article; }
                set { _article = value; NotifyPropertyChanged(nameof(Article)); }
            }
            public bool IsArticleBought
            {
                get { return _isArticleBought; }
                set
                {
                    _isArticleBought = value;
                    NotifyPropertyChanged(nameof(IsArticleBought));
                }
            }
            public bool IsAviable
            {
                get { return _isAvailable; }
                set
                {
                    _isAvailable = value;
                    NotifyPropertyChanged(nameof(IsAviable));

                }
            }
        }
    }
}
