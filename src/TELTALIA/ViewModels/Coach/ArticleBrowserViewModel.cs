/*
 * Lets the user browse shop articles and article groups, either for the drill store (no
 * organisation) or for one organisation, and run the actions that change them. NavigateTo resets
 * or sets the organisation state and calls FetchArticleList. FetchArticleList either asks
 * ShopService for data or reuses the cached flat list, keeps the entries of the current group and
 * hands them to UpdateArticleList. UpdateArticleList turns each article into an item view model
 * whose status comes from the local repository. The commands open groups through the
 * GroupHierarchy breadcrumb, create packages and add scenes to packages, running server work
 * inside the progress presenter and refreshing the list afterwards.
 */
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Models;
using TELTALIA.ViewModels.Shared;
using OneOf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// NavigateTo has to run before any command, because it stores the navigation callback and the
    /// Organisation that the commands and can-execute checks read.
    /// </summary>
    public class ArticleBrowserViewModel : BaseViewModel
    {
        private readonly IArticleRepository _articleRepository;
        private readonly ShopService _shopService;
        private readonly IProgressPresenter _progressPresenter;
        private readonly IHCVApplication _application;
        private readonly ISceneRepository _sceneRepository;
        private readonly IPackageRepository _packageRepository;
        private readonly IWarningDialogPresenter _warningDialog;
        private readonly ITextInputDialogPresenter _textInputPresenter;

        /// <summary>
        /// Each entry is either a single article wrapped in an item view model (T0) or a nested
        /// group shown as a folder (T1).
        /// </summary>
        private ObservableCollection<OneOf<ArticleItemViewModel, ArticleGroup>> _articles;
        /// <summary>
        /// Cache of the last server answer as a flat list, where GroupId is the Uid of the parent
        /// group and 0 means top level. Opening a group without forcing a fetch filters this list
        /// instead of calling the server again.
        /// </summary>
        private IEnumerable<(int OrderPosition, int GroupId, OneOf<Article, ArticleGroup> article)> _articlesFromServer;
        private MemberInOrganisation _organisation;
        private ArticleGroup _selectedArticleGroup;
        private bool _connectingToServer;
        private bool _canEditArticles;
        private string _warningMessage;
        private string _organisationIconUrl;
        private bool _canCreateNewArticle;
        /// <summary>
        /// Stored by NavigateTo and called by ShowArticleDetails to open the package details
        /// screen.
        /// </summary>
        private Action<string, object[]> _requestNavigation;
        public ObservableCollection<OneOf<ArticleItemViewModel, ArticleGroup>> Articles { get => _articles; set { _articles = value; NotifyPropertyChanged(nameof(Articles)); } }
        public bool ConnectingToServer { get => _connectingToServer; set { _connectingToServer = value; NotifyPropertyChanged(nameof(ConnectingToServer)); } }
        public string WarningMessage { get => _warningMessage; set { _warningMessage = value; NotifyPropertyChanged(nameof(WarningMessage)); } }
        public MemberInOrganisation Organisation { get => _organisation; set { _organisation = value; NotifyPropertyChanged(nameof(Organisation)); } }
        public string OrganisationIconUrl { get => _organisationIconUrl; set { _organisationIconUrl = value; NotifyPropertyChanged(nameof(OrganisationIconUrl)); } }
        public bool CanEditArticles { get => _canEditArticles; set { _canEditArticles = value; NotifyPropertyChanged(nameof(CanEditArticles)); } }
        public bool CanCreateNewArticle { get => _canCreateNewArticle; set { _canCreateNewArticle = value; NotifyPropertyChanged(nameof(CanCreateNewArticle)); } }
        public ArticleGroup SelectedArticleGroup { get => _selectedArticleGroup; set { _selectedArticleGroup = value; NotifyPropertyChanged(nameof(SelectedArticleGroup)); } }

        public Localizator Localizator { get; set; }

        public IUserSettings UserSettings { get; private set; }

        public ICommand AddSceneToArticleCommand { get; }
        public ICommand CreateNewArticleCommand { get; }
        public ICommand ShowArticleDetailsCommand { get; }
        public ICommand CloseGroupDetailsCommand { get; }
        public ICommand GoToGroupCommand { get; }
        /// <summary>
        /// Breadcrumb of opened groups, with the outermost group first and the group being shown
        /// last.
        /// </summary>
        public ObservableCollection<ArticleGroup> GroupHierarchy { get; set; } = new ObservableCollection<ArticleGroup>();

        public ArticleBrowserViewModel(
            IArticleRepository articleRepository,
            ShopService shopService,
            IUserSettings userSettings,
            IProgressPresenter progressPresenter,
            IHCVApplication application,
            Localizator localizator,
            ISceneRepository sceneRepository,
            IPackageRepository packageRepository,
            IWarningDialogPresenter warningDialog,
            ITextInputDialogPresenter textInputPresenter)
        {
            _articleRepository = articleRepository;
            _shopService = shopService;
            UserSettings = userSettings;
            _progressPresenter = progressPresenter;
            _application = application;
            _sceneRepository = sceneRepository;
            _packageRepository = packageRepository;
            _warningDialog = warningDialog;
            _textInputPresenter = textInputPresenter;
            Localizator = localizator;
            Articles = new ObservableCollection<OneOf<ArticleItemViewModel, ArticleGroup>>();

            // AddSceneToArticle, CreateNewArticle and GoToGroup get can-execute checks.
            // ShowArticleDetails and CloseGroupDetails are plain BaseCommands that are always
            // enabled.
            AddSceneToArticleCommand = new RelayCommand(execute_AddSceneToArticle, canExecute_AddSceneToArticle, this);
            CreateNewArticleCommand = new RelayCommand(execute_CreateNewArticle, canExecute_CreateNewArticle, this);
            ShowArticleDetailsCommand = new BaseCommand(execute_ShowArticleDetails);
            CloseGroupDetailsCommand = new BaseCommand(execute_CloseGroupDetails);
            GoToGroupCommand = new RelayCommand(execute_GoToGroup, canExecute_GoToGroup, this);
        }

        /// <summary>
        /// With no parameters the view goes into drill store mode and all organisation state is
        /// cleared. With one MemberInOrganisation it shows that organisation. With any other count
        /// it only stores the callback and clears the warning.
        /// </summary>
        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            _requestNavigation = requestNavigation;
            WarningMessage = null;
            if (parameters.Length == 0)
            {
                Organisation = null;
                SelectedArticleGroup = null;
                OrganisationIconUrl = null;
                Articles.Clear();
                CanEditArticles = false;
                CanCreateNewArticle = false;
                GroupHierarchy.Clear();
                FetchArticleList(null, forceFetchFromServer: true);
            }
            else if (parameters.Length == 1)
            {
                var organisation = parameters[0] as MemberInOrganisation;
                // Coming back to the same organisation keeps SelectedArticleGroup and the
                // breadcrumb, so the fetch below reopens the group that was open. Switching to
                // another organisation starts again at top level.
                if (organisation.OrganisationUid != Organisation?.OrganisationUid)
                {
                    SelectedArticleGroup = null;
                    GroupHierarchy.Clear();
                }
                Organisation = organisation;
                OrganisationIconUrl = $"{_application.ServerURL}/shop/organisations/{Organisation.OrganisationUid}.jpg";
                // Editing is allowed only for member types listed in
                // Const.AllowEditForMemberTypes. Creating also needs the organisation to be other
                // than the drill store organisation.
                CanEditArticles = Const.AllowEditForMemberTypes.Contains(Organisation.MemberType);
                CanCreateNewArticle = Organisation.OrganisationUid != Const.DrillStoreOrganisationUid && Const.AllowCreatePackageForMemberType.Contains(Organisation.MemberType);
                FetchArticleList(SelectedArticleGroup, forceFetchFromServer: true);
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            OrganisationIconUrl = null;
            navigationEnded();
        }

        /// <summary>
        /// Clears the list right away, then fills it when the data arrives. The data comes from the
        /// server when nothing is cached or when forceFetchFromServer is set; otherwise the cache
        /// is reused synchronously. Exactly one of the two optional callbacks is invoked, after
        /// ConnectingToServer has been reset.
        /// </summary>
        private void FetchArticleList(ArticleGroup group, Action completedSuccesfully = null, Action completedWithErrors = null, bool forceFetchFromServer = false)
        {
            Action<IEnumerable<(int OrderPosition, int GroupId, OneOf<Article, ArticleGroup> article)>> articlesReceived = articles =>
            {
                _articlesFromServer = articles;
                // SelectedArticleGroup was set to the requested group before the fetch started, so
                // this is that group's Uid, or 0 for top level. The next line swaps it for the
                // matching instance in the new data, and sets it to null if no group with that Uid
                // is found.
                var selectedGroupId = SelectedArticleGroup?.Uid ?? 0;
                SelectedArticleGroup = _articlesFromServer.Where(x => x.article.IsT1).Select(x => x.article.AsT1).FirstOrDefault(x => x.Uid == selectedGroupId);
                // Shows only the children of the selected group, in server order. Example: entries
                // (2,5,A), (0,5,B) and (1,0,C) with group 5 selected give B, then A.
                UpdateArticleList(_articlesFromServer.Where(x => x.GroupId == selectedGroupId).OrderBy(x => x.OrderPosition).Select(x => x.article));
                ConnectingToServer = false;
                completedSuccesfully?.Invoke();
            };
            Action<int, string> fetchFailed = (errorCode, message) =>
            {
                ConnectingToServer = false;
                // The error code and server message are dropped; the user only sees a localized
                // generic connection warning.
                WarningMessage = Localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Message");
                completedWithErrors?.Invoke();
            };

            SelectedArticleGroup = group;
            Articles.Clear();
            ConnectingToServer = true;
            // A null cache or the force flag leads to a server request. Drill store mode uses a
            // different service call than organisation mode.
            if (_articlesFromServer == null | forceFetchFromServer)
            {
                if (Organisation != null)
                {
                    _shopService.GetAvailableArticlesInOrganisation(Organisation.OrganisationUid, articlesReceived, fetchFailed);
                }
                else
                {
                    // The mobile version always asks for Player articles, whatever application
                    // type is set in the user settings.
                    _shopService.GetAvailableDrillStoreArticles(_application.IsMobileVersion ? ApplicationType.Player : UserSettings.ApplicationType, results =>
                    {
                        // Drill store results have no groups, so each one is put at top level
                        // (GroupId 0) and its position is its index in the result.
                        articlesReceived(results.Select((x, i) => (OrderPosition: i, GroupId: 0, article: OneOf<Article, ArticleGroup>.FromT0(x))));
                    }, fetchFailed);
                }
            }
            else
            {
                articlesReceived(_articlesFromServer);
            }
        }

        /// <summary>
        /// Depth-first search using an explicit stack, starting from the groups in items and going
        /// down through each group's Articles2. It returns the first group with the given uid, or
        /// null when items is null or nothing matches. Null groups are skipped.
        /// </summary>
        private ArticleGroup FindArticleGroupByUid(IEnumerable<OneOf<Article, ArticleGroup>> items, int uid)
        {
            if (items == null)
            {
                return null;
            }
            var stack = new Stack<ArticleGroup>();
            foreach (var item in items)
            {
                if (item.IsT1 && item.AsT1 != null)
                {
                    stack.Push(item.AsT1);
                }
            }
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (current != null)
                {
                    if (current.Uid == uid)
                    {
                        return current;
                    }
                    if (current.Articles2 != null)
                    {
                        foreach (var item in current.Articles2)
                        {
                            if (item.IsT1 && item.AsT1 != null)
                            {
                                stack.Push(item.AsT1);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps plain groups as the T1 case so the search above can handle them.
        /// </summary>
        private ArticleGroup FindArticleGroupByUid(IEnumerable<ArticleGroup> groups, int uid)
        {
            if (groups == null)
            {
                return null;
            }
            return FindArticleGroupByUid(groups.Select(g => OneOf<Article, ArticleGroup>.FromT1(g)), uid);
        }

        /// <summary>
        /// In organisation mode, groups are kept. The group with Uid 0 gets a localized title and
        /// all its articles are marked ProductionReady. In drill store mode, groups are dropped and
        /// only articles that were bought or cost 0 are shown.
        /// </summary>
        private void UpdateArticleList(IEnumerable<OneOf<Article, ArticleGroup>> articles)
        {
            if (Organisation != null)
            {
                var packages = articles.Where(x => x.IsT1 && x.AsT1.Uid == 0).Select(x => x.AsT1).FirstOrDefault();
                if (packages != null)
                {
                    // This changes the ArticleGroup objects held in the cached server list, so the
                    // new name and flags stay in place when the list is shown again from the
                    // cache.
                    packages.Name = Localizator.GetTranslationByKey("TELTALIA_Packages_In_Portal_Title");
                    foreach (var article in packages.Articles)
                    {
                        article.ProductionReady = true;
                    }
                }
                Articles = articles.Select(x => x.IsT0 ? OneOf<ArticleItemViewModel, ArticleGroup>.FromT0(GetArticleViewModel(x.AsT0)) : OneOf<ArticleItemViewModel, ArticleGroup>.FromT1(x.AsT1)).ToObservableCollection();
            }
            else
            {
                Articles = articles.Where(x => x.IsT0).Where(x => x.AsT0.Bought || x.AsT0.Price == 0).Select(x => x.IsT0 ? OneOf<ArticleItemViewModel, ArticleGroup>.FromT0(GetArticleViewModel(x.AsT0)) : OneOf<ArticleItemViewModel, ArticleGroup>.FromT1(x.AsT1)).ToObservableCollection();
            }
        }

        /// <summary>
        /// Compares the server article with the locally stored copy that has the same Uid. No local
        /// copy gives ReadyToDwonload. A local LastUpdated earlier than the server's gives
        /// HasUpdate. Equal or later gives Downloaded.
        /// </summary>
        private ArticleItemViewModel GetArticleViewModel(Article article)
        {
            var localArticle = _articleRepository.GetByUid(article.Uid);
            var vm = new ArticleItemViewModel()
            {
                Article = article,
            };
            if (localArticle != null)
            {
                if (localArticle.LastUpdated < article.LastUpdated)
                {
                    vm.Status = ArticleItemViewModel.ArticleStatus.HasUpdate;
                }
                else
                {
                    vm.Status = ArticleItemViewModel.ArticleStatus.Downloaded;
                }
            }
            else
            {
                vm.Status = ArticleItemViewModel.ArticleStatus.ReadyToDwonload;
            }
            return vm;
        }

        /// <summary>
        /// A scene that was edited, or that has Uid 0, is uploaded first with a cancelable progress
        /// dialog and then added to the package. Any other scene is added straight away under a
        /// progress dialog that can't be canceled.
        /// </summary>
        private void execute_AddSceneToArticle(object o)
        {
            var parameter = o as AddSceneToArticleCommandParameter;
            if (parameter.Scene.IsEdited || parameter.Scene.Uid == 0)
            {
                _progressPresenter.Show(new ProgresPresenterOptions
                {
                    Title = Localizator.GetTranslationByKey("Uploading_Scene_Title"),
                    CanBeCanceled = true,
                }, (cancelationToken, progress, completed) =>
                {
                    progress.Report(Localizator.GetTranslationByKey("Connecting_To_Server_Message"));
                    _shopService.UploadScene(parameter.Scene, UserSettings.UserId, Organisation.OrganisationUid, cancelationToken, id =>
                    {
                        // The server may return an id that differs from the local one. In that
                        // case the local scene record is moved to the returned id before it is
                        // updated.
                        if (id != parameter.Scene.Uid)
                        {
                            _sceneRepository.ReplaceId(parameter.Scene, id);
                        }
                        // After the upload the scene belongs to this organisation, is marked
                        // Purchased and is no longer edited. It is saved before being added to the
                        // package, so the package update uses its final id.
                        parameter.Scene.OrganisationUid = Organisation.OrganisationUid;
                        parameter.Scene.Flags = SceneFlags.Purchased;
                        parameter.Scene.IsEdited = false;
                        _sceneRepository.Update(parameter.Scene);
                        addSceneToArticle(parameter, completed);
                    }, (code, message) =>
                    {
                        // completed is invoked before the warning so that the progress dialog
                        // closes first.
                        completed.Invoke();
                        _warningDialog.Show(Localizator.GetTranslationByKey("Upload_Scene_Error_Title"), Localizator.GetTranslationByKey("Upload_Scene_Error_Message"));
                    }, (uploaded, total) =>
                    {
                        // Percentage of bytes sent, cut to a whole number: 512 of 2048 gives 25.
                        var ratio = (double)uploaded / (total) * 100;
                        progress.Report(string.Format(Localizator.GetTranslationByKey("Uploaded_Scene_Percentage"), ((int)ratio).ToString()));
                    });
                });
            }
            else
            {
                _progressPresenter.Show(new ProgresPresenterOptions
                {
                    Title = Localizator.GetTranslationByKey("Uploading_Scene_Title"),
                    CanBeCanceled = false,
                }, (cancelationToken, progress, completed) =>
                {
                    addSceneToArticle(parameter, completed);
                });
            }
        }

        /// <summary>
        /// Loads the local package and its scenes, adds the scene through PackageHelper, and sends
        /// the result to the server. The local article and package are updated only after the
        /// server answers with the new modification date. completed is invoked on both paths so
        /// that the progress dialog always closes.
        /// </summary>
        private void addSceneToArticle(AddSceneToArticleCommandParameter parameter, Action completed)
        {
            var package = _packageRepository.GetByUid(parameter.ArticleItem.Article.Uid);
            var scenes = _packageRepository.GetAllScenesInPackage(package);
            // Takes the article from the displayed list, not from the command parameter. First
            // throws if that article is no longer shown.
            var article = Articles.Where(x => x.IsT0).First(x => x.AsT0.Article.Uid == parameter.ArticleItem.Article.Uid).AsT0.Article;
            scenes = PackageHelper.AddSceneToPackage(parameter.Scene, package, scenes);
            _shopService.UpdatePackage(package, article, scenes, modificationDate =>
            {
                parameter.ArticleItem.Article.LastUpdated = modificationDate;
                _articleRepository.Update(parameter.ArticleItem.Article);
                _packageRepository.UpdateSceneInPackage(package, scenes);
                completed.Invoke();
            }, errorMessage =>
            {
                completed.Invoke();
                _warningDialog.Show(Localizator.GetTranslationByKey("Upload_Scene_Error_Title"), Localizator.GetTranslationByKey("Upload_Scene_Error_Message"));
            });
        }

        /// <summary>
        /// Enabled only when editing is allowed and the scene's OrganisationUid is null, 0 or the
        /// current organisation's. The local copy of the article must also be at least as new as
        /// the server version, so changes can't be made on top of an outdated package.
        /// </summary>
        private bool canExecute_AddSceneToArticle(object o)
        {
            var parameter = o as AddSceneToArticleCommandParameter;
            var localArticle = parameter != null ? _articleRepository.GetByUid(parameter.ArticleItem.Article.Uid) : null;
            if (parameter != null && CanEditArticles)
            {
                if ((parameter.Scene.OrganisationUid ?? 0) == 0 || parameter.Scene.OrganisationUid == _organisation.OrganisationUid)
                {
                    if (localArticle != null && localArticle.LastUpdated >= parameter.ArticleItem.Article.LastUpdated)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks for a package name, creates the package on the server and stores the returned
        /// article and a matching downloadable package locally. If a group is open, the article is
        /// also added to that group on the server. The list is then fetched again from the server,
        /// with completed passed as both the success and the error callback.
        /// </summary>
        private void execute_CreateNewArticle(object o)
        {
            _textInputPresenter.Show(Localizator.GetTranslationByKey("New_Package_Title"), (packageName) =>
            {
                _progressPresenter.Show(new ProgresPresenterOptions
                {
                    Title = Localizator.GetTranslationByKey("Creating_Package_In_Portal_Title"),
                    CanBeCanceled = false,
                }, (cancelationToken, progress, completed) =>
                {
                    progress.Report(Localizator.GetTranslationByKey("Connecting_To_Server_Message"));
                    _shopService.CreatePackage(Organisation.OrganisationUid, packageName, (article) =>
                    {
                        _articleRepository.Add(article);
                        var package = new Package
                        {
                            Uid = article.Uid,
                            Name = article.Name,
                            Description = article.Description,
                            Type = PackageType.DownlodablePackage,
                        };
                        _packageRepository.Add(package);
                        if (SelectedArticleGroup != null)
                        {
                            // The group id and modification date are saved on the local article as
                            // well, so the local record matches what the server now holds.
                            article.GroupId = SelectedArticleGroup.Uid;
                            _shopService.AddArticleToGroup(package, article, SelectedArticleGroup.Uid, (modificationDate) =>
                            {
                                article.LastUpdated = modificationDate;
                                _articleRepository.Update(article);
                                // Also adds the new article to the open group object in memory, in
                                // addition to the forced fetch that follows.
                                SelectedArticleGroup.Articles.Add(article);
                                FetchArticleList(SelectedArticleGroup, completed, completed, true);
                            }, (errorMessage) =>
                            {
                                completed.Invoke();
                                _warningDialog.Show(Localizator.GetTranslationByKey("Creating_Package_In_Portal_Error_Title"), Localizator.GetTranslationByKey("Creating_Package_In_Portal_Error_Message"));
                            });
                        }
                        else
                        {
                            FetchArticleList(null, completed, completed, true);
                        }
                    }, message =>
                    {
                        completed.Invoke();
                        _warningDialog.Show(Localizator.GetTranslationByKey("Creating_Package_In_Portal_Error_Title"), Localizator.GetTranslationByKey("Creating_Package_In_Portal_Error_Message"));
                    });
                });
            }, null);
        }

        /// <summary>
        /// For an article, this navigates to PackageDetails with the article and a flag that tells
        /// whether a newer server version exists. For a group, it adds the group to the breadcrumb
        /// and shows its children from the cache, without forcing a fetch.
        /// </summary>
        private void execute_ShowArticleDetails(object o)
        {
            var item = (OneOf<ArticleItemViewModel, ArticleGroup>)o;
            if (item.IsT0)
            {
                _requestNavigation("PackageDetails", new object[] { item.AsT0.Article, item.AsT0.Status == ArticleItemViewModel.ArticleStatus.HasUpdate });
            }
            else
            {
                GroupHierarchy.Add(item.AsT1);
                FetchArticleList(item.AsT1);
            }
        }

        /// <summary>
        /// Goes back to top level and reuses the cached list.
        /// </summary>
        private void execute_CloseGroupDetails(object o)
        {
            GroupHierarchy.Clear();
            FetchArticleList(null);
        }

        private bool canExecute_CreateNewArticle(object o)
        {
            return CanCreateNewArticle;
        }

        /// <summary>
        /// Removes breadcrumb entries from the end until the chosen group is last. Example: with
        /// [A, B, C], choosing A leaves [A]. If the group is not in the breadcrumb, the breadcrumb
        /// is emptied. The group is then shown from the cache.
        /// </summary>
        private void execute_GoToGroup(object o)
        {
            var group = o as ArticleGroup;
            while (GroupHierarchy.Count > 0)
            {
                if (GroupHierarchy.Last() == group)
                {
                    break;
                }
                GroupHierarchy.RemoveAt(GroupHierarchy.Count - 1);
            }
            FetchArticleList(group);
        }

        /// <summary>
        /// Disabled for the group that is already shown, which is the last breadcrumb entry. When
        /// the breadcrumb is empty, a null parameter also gives false.
        /// </summary>
        private bool canExecute_GoToGroup(object o)
        {
            return (o as ArticleGroup) != GroupHierarchy.LastOrDefault();
        }
    }
}
