/*
 * Mobile portal browser that lists the articles and article groups an organisation offers, and
 * marks whether each article is already stored locally. Choosing an organisation starts a shop
 * query. Its results are split into groups, each given its member articles, and root entries,
 * which form the top-level list. UpdateArticles turns that list into bindable entries: either the
 * open group's articles or the root mix of articles and groups. ShowDetails either navigates to
 * package details or opens a group, and the back command closes the open group first, then the
 * organisation. ConnectingToServer and WarningMessage report progress and failure to the view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using System.Linq;
using System.Collections.ObjectModel;
using OneOf;
using TELTALIA.ViewModels.Shared;

namespace TELTALIA.ViewModels.Mobile
{
    public class PortalViewModel : BaseViewModel
    {
        private ShopService _shopService;
        private IArticleRepository _articleRepository;

        /// <summary>
        /// Navigation callback stored by NavigateTo; the details command calls it, so it must be
        /// set before that command runs.
        /// </summary>
        private Action<string, object[]> _requestNavigation;

        private bool _connectingToServer;
        private string _warningMessage;
        private MemberInOrganisation _selectedOrganisation;
        /// <summary>
        /// Displayed entries, each either an article item view model or a group, built by
        /// UpdateArticles.
        /// </summary>
        private ObservableCollection<OneOf<ArticleItemViewModel, ArticleGroup>> _articles;
        /// <summary>
        /// Root-level results of the last successful query, kept so that opening or closing a group
        /// can rebuild Articles without asking the server again.
        /// </summary>
        private IEnumerable<OneOf<Article, ArticleGroup>> _articlesForSelectedOrganisation;
        private ArticleGroup _selectedGroup;

        public IUserSettings UserSettings { get; set; }
        public Localizator Localizator { get; set; }

        public ObservableCollection<OneOf<ArticleItemViewModel, ArticleGroup>> Articles
        {
            get
            {
                return _articles;
            }
            set
            {
                _articles = value;
                NotifyPropertyChanged(nameof(Articles));
            }
        }

        public ArticleGroup SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                NotifyPropertyChanged(nameof(SelectedGroup));
            }
        }

        public MemberInOrganisation SelectedOrganisation
        {
            get
            {
                return _selectedOrganisation;
            }
            set
            {
                _selectedOrganisation = value;

                // Every assignment reloads, even when the value is unchanged; assigning null
                // clears Articles.
                GetArticlesForSelectedOrganisation();

                NotifyPropertyChanged(nameof(SelectedOrganisation));
            }
        }

        public bool ConnectingToServer
        {
            get
            {
                return _connectingToServer;
            }
            set
            {
                _connectingToServer = value;
                NotifyPropertyChanged(nameof(ConnectingToServer));
            }
        }

        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                _warningMessage = value;
                NotifyPropertyChanged(nameof(WarningMessage));
            }
        }

        public ICommand ShowDetailsCommand { get; private set; }
        public ICommand BackToOrganisationListCommand { get; private set; }

        public PortalViewModel(ShopService shopService, IArticleRepository articleRepository, IUserSettings userSettings,
        Localizator localizator)
        {
            _shopService = shopService;
            _articleRepository = articleRepository;
            UserSettings = userSettings;
            Localizator = localizator;

            ShowDetailsCommand = new BaseCommand(execute_ShowDetails);
            BackToOrganisationListCommand = new BaseCommand(execute_BackToOrganisationList);
        }

        /// <summary>
        /// Each visit resets the warning, progress flag and list. Without any organisation
        /// membership it stops at a warning; otherwise it reloads for whatever organisation is
        /// already selected.
        /// </summary>
        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            _requestNavigation = requestNavigation;
            WarningMessage = null;
            ConnectingToServer = false;
            Articles = null;

            if (!UserSettings.Organisations.Any())
            {
                WarningMessage = Localizator.GetTranslationByKey("Not_A_Portal_Member_Message");
                return;
            }

            GetArticlesForSelectedOrganisation();
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        private void GetArticlesForSelectedOrganisation()
        {
            if (SelectedOrganisation != null)
            {
                ConnectingToServer = true;
                // ConnectingToServer is raised before the call and lowered again in both the
                // success and the failure callback.
                _shopService.GetAvailableArticlesInOrganisation(SelectedOrganisation.OrganisationUid, results =>
                {
                    // Each group gets its articles in order, and the open group is taken from this
                    // answer; the list shows the root entries in order.
                    var groups = results.Where(x => x.articleOrGroup.IsT1).Select(x => x.articleOrGroup.AsT1).ToList();
                    foreach (var group in groups)
                    {
                        // Example: entries with groupId 5 and orderInGroup 2 and 1 become group
                        // 5's articles in the order 1, 2. Only articles are attached to a group;
                        // nested groups are not.
                        group.Articles = results.Where(x => x.groupId == group.Uid && x.articleOrGroup.IsT0).OrderBy(x => x.orderInGroup).Select(x => x.articleOrGroup.AsT0).ToList();
                    }
                    // The open group is looked up again by Uid among the new objects. If it is no
                    // longer offered, SelectedGroup becomes null and the root list is shown.
                    SelectedGroup = groups.FirstOrDefault(x => x.Uid == SelectedGroup?.Uid);
                    // Entries with groupId 0 are root entries, which can be articles or groups.
                    _articlesForSelectedOrganisation = results.Where(x => x.groupId == 0).OrderBy(x => x.orderInGroup).Select(x => x.articleOrGroup).ToList();
                    UpdateArticles(_articlesForSelectedOrganisation);
                    ConnectingToServer = false;
                }, (code, message) =>
                {
                    // On failure the existing collection is emptied in place rather than replaced,
                    // and a connection warning is shown.
                    ConnectingToServer = false;
                    Articles?.Clear();
                    WarningMessage = Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message");
                });
            }
            else
            {
                Articles = null;
            }
        }
        
        private void UpdateArticles(IEnumerable<OneOf<Article, ArticleGroup>> articles)
        {
            // The group with Uid 0 is handled specially: it gets a translated title, and all its
            // articles are flagged production ready.
            var portalPackages = articles.Where(x => x.IsT1 && x.AsT1.Uid == 0).Select(x => x.AsT1).FirstOrDefault();

            if (portalPackages != null)
            {
                portalPackages.Name = Localizator.GetTranslationByKey("TELTALIA_Packages_In_Portal_Title");

                foreach (var article in portalPackages.Articles)
                {
                    //Since all article in this group are packages that you need a purchase to get we mark them as production ready.
                    article.ProductionReady = true;
                }
            }

            if (SelectedGroup != null)
            {
                // An open group shows only its own articles; the root view keeps articles and
                // groups mixed in result order.
                Articles = SelectedGroup.Articles.Select(x => OneOf<ArticleItemViewModel, ArticleGroup>.FromT0(GetArticleViewModel(x))).ToObservableCollection();
            }
            else
            {
                Articles = articles.Select(x => x.IsT0 ? OneOf<ArticleItemViewModel, ArticleGroup>.FromT0(GetArticleViewModel(x.AsT0)) : OneOf<ArticleItemViewModel, ArticleGroup>.FromT1(x.AsT1)).ToObservableCollection();
            }
        }

        private void execute_ShowDetails(object o)
        {
            // The command parameter is cast to the same OneOf entry type that the Articles list
            // holds.
            var option = (OneOf<ArticleItemViewModel, ArticleGroup>)o;
            if ((object)option != null)
            {
                if (option.IsT0)
                {
                    // The two navigation parameters are the article and whether a newer version
                    // exists than the stored copy.
                    _requestNavigation("PackageDetails", new object[] { option.AsT0.Article, option.AsT0.Status == ArticleItemViewModel.ArticleStatus.HasUpdate });
                }
                else if (option.IsT1)
                {
                    // Opening a group rebuilds the list from the cached root results, with no new
                    // request.
                    SelectedGroup = option.AsT1;
                    UpdateArticles(_articlesForSelectedOrganisation);
                }
            }
        }

        private void execute_BackToOrganisationList(object o)
        {
            // Back moves out one level: first out of an open group, then off the organisation,
            // whose setter then clears the list.
            if (SelectedGroup != null)
            {
                SelectedGroup = null;
                UpdateArticles(_articlesForSelectedOrganisation);
            }
            else
            {
                SelectedOrganisation = null;
            }
        }

        private ArticleItemViewModel GetArticleViewModel(Article article)
        {
            // Status comes from the stored copy: none stored gives ReadyToDwonload; a stored
            // LastUpdated earlier than the server's gives HasUpdate; an equal or later one gives
            // Downloaded.
            var archivedArticle = _articleRepository.GetByUid(article.Uid);
            var viewModel = new ArticleItemViewModel() 
            {
                Article = article
            };

            if (archivedArticle != null)
            {
                if (archivedArticle.LastUpdated < article.LastUpdated)
                {
                    viewModel.Status = ArticleItemViewModel.ArticleStatus.HasUpdate;
                }
                else
                {
                    viewModel.Status = ArticleItemViewModel.ArticleStatus.Downloaded;
                }
            }
            else
            {
                viewModel.Status = ArticleItemViewModel.ArticleStatus.ReadyToDwonload;
            }

            return viewModel;
        }
    }
}
