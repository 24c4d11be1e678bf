/*
 * Shows and edits one package that comes from one of three sources: a locally created package, a
 * received archive file, or a shop article that may first have to be downloaded from the shop
 * service. NavigateTo picks the source from the type of its first parameter and assigns
 * SelectedPackage, whose setter loads scenes, lines, statistics and calendar data through
 * updateSelectedPackage. Commands and change handlers set two dirty flags that savePackage reads;
 * for shop packages it first posts the update to the shop service. Downloads and scene restores
 * run through nested shop service callbacks and write rows and files inside a synchronization
 * transaction.
 */
#region Using Directives

using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.Helpers;
using TELTALIA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Extensions.Logging;
using TELTALIA.Models;
using TELTALIA.DataAccess;
using SqliteExtensions.Synchronization;
using TELTALIA.Views;
using System.Xml.Linq;
using TELTALIA.Logging;

#endregion

namespace TELTALIA.ViewModels.Shared
{
    /// <summary>
    /// NavigateTo stores the navigation callback that the commands later use for "Back", "AddTeam",
    /// "Share" and the purchase window, so commands depend on it having run. RequestNavigateFrom
    /// lets the view leave at once, and NavigateFrom detaches the change handlers, saves when the
    /// user has rights and then clears the state. Members are protected and some methods virtual,
    /// so derived view models can change how a selected package is loaded.
    /// </summary>
    public class PackageDetailsViewModel : BaseViewModel, INavigationAware
    {
        #region members

        protected IPackageRepository _packageRepository;
        protected ITeamRepository _teamRepository;
        protected ISceneRepository _sceneRepository;
        protected IArticleRepository _articleRepository;
        protected IRecievedFileRepository _recievedFileRepository;
        protected IPackageInCalendarRepository _packageInCalendarRepository;
        protected TagRepository _tagRepository;
        protected ShopService _shopService;
        protected IPdfService _pdfService;
        protected IPdfPresenter _pdfPresenter;
        protected IProgressPresenter _progressPresenter;
        protected IImagePresenter _imagePresenter;
        protected ICreatorPresenter _creatorPresneter;
        protected IHCVApplication _application;
        protected IOptionDialogPresenter _optionDialogPresenter;
        protected IWarningDialogPresenter _warningDialog;
        protected ISpielfeldModelSerializer _modelSerializer;
        protected ISceneUtilities _sceneUtilities;
        protected SynchronizationService _synchronizationService;
        protected SynchronizedUserSettings _synchronizedUserSettings;
        protected ShareHelper _shareHelper;

        /// <summary>
        /// The scene list bound for the package. updateScenesList refills it in place and
        /// subscribes minutesChangedHandler to each scene it adds; resetViewModelData and the
        /// received-archive path in NavigateTo replace it with a new collection instead.
        /// </summary>
        protected ObservableCollection<SceneInPackage> _scenesInSelectedPackage;
        /// <summary>
        /// Null means the package has no team: refreshLines, RemoveTeam and resetViewModelData set
        /// null, and canExecute_AddTeam and canExecute_RemoveTeam test exactly that null. An empty
        /// collection counts as having a team.
        /// </summary>
        protected ObservableCollection<Line> _linesInSelectedPackage;
        protected List<Player> _playersInSelectedPackage;
        protected Package _selectedPackage;
        protected PackageStatistics _packageStatistics;
        protected SceneInPackage _selectedSceneInPackage;
        protected Team _teamInSelectedPackage;
        protected Line _selectedLineInPackage;
        protected string _selectedScenePreview;
        protected string _selectedSceneFile;
        protected bool _canEditPackage;
        protected string _aboutSelectedScene;
        protected PackageAttributesStatistics _attributesStatistics;
        /// <summary>
        /// Navigation callback passed to NavigateTo; it is invoked with a target name and a
        /// parameter array, or with null parameters for most "Back" requests.
        /// </summary>
        protected Action<string, object[]> _requestNavigation;
        /// <summary>
        /// Set only for packages opened from a received file and null otherwise. execute_CreatePdf
        /// saves only when it is null and passes the archive's own package to the PDF service when
        /// it is set.
        /// </summary>
        protected HockeyArchive _archive;
        /// <summary>
        /// The received file record from NavigateTo, which execute_DeletePackage needs to remove
        /// the downloaded package.
        /// </summary>
        protected RecievedFile _recievedFile;
        protected string _restoreMessage;
        /// <summary>
        /// Dirty flag for the scene list, set by scene moves, removals and minute changes.
        /// savePackage skips all writing when both dirty flags are false, and savePackageData
        /// clears each flag after its write.
        /// </summary>
        protected bool _scenesInPackageHasChanges;
        /// <summary>
        /// Dirty flag for package fields, set by packageChangeHandler on any property change of
        /// SelectedPackage and by productionreadyChangedHandler.
        /// </summary>
        protected bool _packageHasChanges;
        /// <summary>
        /// Nullable so clearViewModelData can reset it without writing to _article; a non-null
        /// value is copied into _article by the property setter.
        /// </summary>
        protected bool? _productionReadyArticle;
        protected MemberInOrganisation _memberInSelectedOrganisation;
        protected ILogger _logger;
        protected string _formattedCalendarDate;
        /// <summary>
        /// Calendar date of the package, set by updateSelectedPackage when a calendar entry exists
        /// and passed to the PDF service; reset to null on each NavigateTo.
        /// </summary>
        protected DateTime? _calendarDate;
        protected bool _isPackageInCalendar;
        /// <summary>
        /// The shop article from NavigateTo. ProductionReadyArticle writes into it and savePackage
        /// sends it to the shop service, so it has to be set before either uses it with a non-null
        /// value.
        /// </summary>
        protected Article _article;
        private bool _canSetArticleToProductionReady;
        private readonly IEventLogger _eventLogger;

        #endregion

        #region properties

        /// <summary>
        /// Set by NavigateTo before SelectedPackage is assigned, because updateSelectedPackage,
        /// updateSelectedScene and getAboutScene read it to choose between the archive and the
        /// repositories. It stays at None until the first navigation.
        /// </summary>
        public PackageSource PackageSourceType { get; set; }

        public ObservableCollection<SceneInPackage> ScenesInSelectedPackage
        {
            get { return _scenesInSelectedPackage; }
            set
            {
                _scenesInSelectedPackage = value;
                NotifyPropertyChanged("ScenesInSelectedPackage");
            }
        }

        public ObservableCollection<Line> LinesInSelectedPackage
        {
            get { return _linesInSelectedPackage; }
            set
            {
                _linesInSelectedPackage = value;
                NotifyPropertyChanged("LinesInSelectedPackage");
            }
        }

        public List<Player> PlayersInSelectedPackage
        {
            get { return _playersInSelectedPackage; }
            set
            {
                _playersInSelectedPackage = value;
                NotifyPropertyChanged("PlayersInSelectedPackage");
            }
        }

        public Team TeamInSelectedPackage
        {
            get { return _teamInSelectedPackage; }
            set
            {
                _teamInSelectedPackage = value;
                NotifyPropertyChanged("TeamInSelectedPackage");
            }
        }

        /// <summary>
        /// The setter loads the package's scenes and lines through updateSelectedPackage before
        /// raising the change notification, so bindings see filled lists. Assigning null empties
        /// the scene list.
        /// </summary>
        public Package SelectedPackage
        {
            get { return _selectedPackage; }
            set
            {
                _selectedPackage = value;
                updateSelectedPackage();
                NotifyPropertyChanged("SelectedPackage");
            }
        }
        
        public PackageStatistics PackageStatistics
        {
            get { return _packageStatistics; }
            set
            {
                _packageStatistics = value;
                NotifyPropertyChanged("PackageStatistics");
            }
        }
        
        /// <summary>
        /// Assigning a scene resolves its preview and file paths, its about text and the restore
        /// message through updateSelectedScene before notifying.
        /// </summary>
        public SceneInPackage SelectedSceneInPackage
        {
            get { return _selectedSceneInPackage; }
            set
            {
                _selectedSceneInPackage = value;
                updateSelectedScene();
                NotifyPropertyChanged("SelectedSceneInPackage");
            }
        }

        public string AboutSelectedScene
        {
            get { return _aboutSelectedScene; }
            set { _aboutSelectedScene = value; NotifyPropertyChanged("AboutSelectedScene"); }
        }

        public Line SelectedLineInPackage
        {
            get { return _selectedLineInPackage; }
            set
            {
                _selectedLineInPackage = value;
                NotifyPropertyChanged("SelectedLineInPackage");
            }
        }

        public string SelectedScenePreview
        {
            get { return _selectedScenePreview; }
            set
            {
                _selectedScenePreview = value;
                NotifyPropertyChanged("SelectedScenePreview");
            }
        }

        public string SelectedSceneFile
        {
            get { return _selectedSceneFile; }
            set
            {
                _selectedSceneFile = value;
                NotifyPropertyChanged("SelectedSceneFile");
            }
        }

        public IUserSettings UserSettings { get; private set; }

        public bool CanEditPackage
        {
            get { return _canEditPackage; }
            set
            {
                _canEditPackage = value;
                NotifyPropertyChanged("CanEditPackage");
            }
        }

        public MemberInOrganisation MemberInSelectedOrganisation
        {
            get { return _memberInSelectedOrganisation; }
            set { _memberInSelectedOrganisation = value; NotifyPropertyChanged("MemberInSelectedOrganisation"); }
        }

        /// <summary>
        /// A non-null value is copied to _article.ProductionReady, so setting one needs _article to
        /// be set; null only updates the field. The change notification is what
        /// productionreadyChangedHandler turns into a package change while it is attached.
        /// </summary>
        public bool? ProductionReadyArticle
        {
            get { return _productionReadyArticle; }
            set
            {
                _productionReadyArticle = value;
                if (_productionReadyArticle != null)
                {
                    _article.ProductionReady = _productionReadyArticle.Value;
                }
                NotifyPropertyChanged("ProductionReadyArticle");
            }
        }

        /// <summary>
        /// Set true only for coach applications whose member type is in
        /// Const.AllowCreatePackageForMemberType; NavigateFrom also saves when this is true, even
        /// if CanEditPackage is false.
        /// </summary>
        public bool CanSetArticleToProductionReady
        {
            get { return _canSetArticleToProductionReady; }
            set { _canSetArticleToProductionReady = value; NotifyPropertyChanged(nameof(CanSetArticleToProductionReady)); }
        }

        public PackageAttributesStatistics AttributesStatistics
        {
            get { return _attributesStatistics; }
            set
            {
                _attributesStatistics = value;
                NotifyPropertyChanged("AttributesStatistics");
            }
        }

        public string FormatttedCalendarDate
        {
            get { return _formattedCalendarDate; }
            set
            {
                _formattedCalendarDate = value;
                NotifyPropertyChanged("FormatttedCalendarDate");
            }
        }

        public bool IsPackageInCalendar
        {
            get { return _isPackageInCalendar; }
            set { _isPackageInCalendar = value; NotifyPropertyChanged("IsPackageInCalendar"); }
        }

        #region localization

        public Localizator Localizator { get; private set; }

        #endregion

        #region commands

        public ICommand AddTeamCommand { get; private set; }
        public ICommand CreatePdfCommand { get; private set; }
        public ICommand DeletePackageCommand { get; private set; }
        public ICommand MoveSceneUpCommand { get; private set; }
        public ICommand MoveSceneDownCommand { get; private set; }
        public RelayCommand OpenPreviewCommand { get; private set; }
        public ICommand RemoveSceneCommand { get; private set; }
        public ICommand SharePackageCommand { get; private set; }
        public ICommand RemoveTeamCommand { get; private set; }
        /// <summary>
        /// OpenPreviewCommand and this command are typed as RelayCommand so execute_RestoreScene
        /// can call UpdateCanExecute on both after unhiding a scene locally.
        /// </summary>
        public RelayCommand RestoreSceneCommand { get; private set; }
        public ICommand RefreshLinesCommand { get; private set; }
        public ICommand ClonePackageCommand { get; private set; }
        public ICommand ClearLocalPackageData { get; private set; }

        #endregion

        /// <summary>
        /// Text shown for purchased scenes in downloadable packages; updateSelectedScene picks the
        /// deleted-file or edited-file message or an empty string.
        /// </summary>
        public string RestoreMessage
        {
            get { return _restoreMessage; }
            set
            {
                _restoreMessage = value;
                NotifyPropertyChanged("RestoreMessage");
            }
        }

        #endregion

        #region construction

        /// <summary>
        /// Only stores the injected services and builds the commands; no package is loaded until
        /// NavigateTo runs.
        /// </summary>
        public PackageDetailsViewModel(IPackageRepository packageRepository,
                                       ITeamRepository teamRepository,
                                       ISceneRepository sceneRepository,
                                       IArticleRepository articleRepository,
                                       IRecievedFileRepository recievedFileRepository,
                                       IPackageInCalendarRepository packageInCalendarRepository,
                                       TagRepository tagRepository,
                                       ShopService shopService,
                                       IPdfService pdfService,
                                       IPdfPresenter pdfPresnter,
                                       ICreatorPresenter creatorPresenter,
                                       IImagePresenter imagePresnter,
                                       IUserSettings userSettings,
                                       IHCVApplication application,
                                       IOptionDialogPresenter optionDialogPresenter,
                                       IWarningDialogPresenter warningDialog,
                                       IProgressPresenter progressPresenter,
                                       ISpielfeldModelSerializer modelSerializer,
                                       ILogger logger,
                                       Localizator localizator,
                                       ISceneUtilities sceneUtilities,
                                       SynchronizationService synchronizationService,
                                       SynchronizedUserSettings synchronizedUserSettings,
                                       ShareHelper shareHelper,
                                       IEventLogger eventLogger)
        {
            _packageRepository = packageRepository;
            _teamRepository = teamRepository;
            _sceneRepository = sceneRepository;
            _articleRepository = articleRepository;
            _recievedFileRepository = recievedFileRepository;
            _packageInCalendarRepository = packageInCalendarRepository;
            _tagRepository = tagRepository;
            _shopService = shopService;
            _pdfService = pdfService;
            _pdfPresenter = pdfPresnter;
            _creatorPresneter = creatorPresenter;
            _imagePresenter = imagePresnter;
            UserSettings = userSettings;
            _application = application;
            _optionDialogPresenter = optionDialogPresenter;
            _warningDialog = warningDialog;
            _progressPresenter = progressPresenter;
            _modelSerializer = modelSerializer;
            _logger = logger;
            Localizator = localizator;
            _sceneUtilities = sceneUtilities;
            _synchronizationService = synchronizationService;
            _synchronizedUserSettings = synchronizedUserSettings;
            _shareHelper = shareHelper;
            _eventLogger = eventLogger;

            // Gives the scene list a value before the first NavigateTo, since
            // updateSelectedPackage and the can-execute checks read it.
            _scenesInSelectedPackage = new ObservableCollection<SceneInPackage>();

            #region commands

            AddTeamCommand = new RelayCommand(execute_AddTeam, canExecute_AddTeam, this);
            DeletePackageCommand = new RelayCommand(execute_DeletePackage, canExecute_DeletePackage, this);
            MoveSceneUpCommand = new RelayCommand(execute_MoveSceneUp, canExecute_MoveSceneUp, this);
            MoveSceneDownCommand = new RelayCommand(execute_MoveSceneDown, canExecute_MoveSceneDown, this);
            RemoveTeamCommand = new RelayCommand(execute_RemoveTeam, canExecute_RemoveTeam, this);
            RemoveSceneCommand = new RelayCommand(execute_RemoveScene, canExecute_RemoveScene, this);
            // Built from BaseCommand with only an execute method, unlike the other commands, which
            // also get a can-execute predicate.
            RefreshLinesCommand = new BaseCommand(execute_RefreshLines);
            OpenPreviewCommand = new RelayCommand(execute_OpenPreview, canExecute_OpenPreview, this);
            CreatePdfCommand = new RelayCommand(execute_CreatePdf, canExecute_CreatePdf, this);
            SharePackageCommand = new RelayCommand(execute_SharePackage, canExecute_SharePackage, this);
            RestoreSceneCommand = new RelayCommand(execute_RestoreScene, canExecute_RestoreScene, this);
            ClonePackageCommand = new RelayCommand(execute_ClonePackage, canExecute_ClonePackage, this);
            ClearLocalPackageData = new RelayCommand(execute_ClearLocalPackageData, canExecute_ClearLocalPackageData, this);

            #endregion
        }

        #endregion

        #region public methods

        /// <summary>
        /// parameters[0] decides the source: a Package is edited locally, a RecievedFile is read
        /// read-only from its archive folder, and an Article comes from the shop. For an Article,
        /// parameters[1] must be a bool telling whether an update is available. Any other type
        /// throws ArgumentException, and an empty parameters array throws on the index.
        /// </summary>
        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            _requestNavigation = requestNavigation;
            // Reset before anything else so values from the previous package, such as _archive or
            // the calendar date, do not carry over into the new one.
            resetViewModelData();

            if (parameters[0] is Package)
            {
                // The source is set before SelectedPackage because the setter's load step reads
                // it; CanEditPackage is set afterwards and enables the move and remove commands.
                PackageSourceType = PackageSource.Created;
                SelectedPackage = parameters[0] as Package;
                CanEditPackage = true;
            }
            else if (parameters[0] is RecievedFile)
            {
                _recievedFile = parameters[0] as RecievedFile;
                PackageSourceType = PackageSource.Recieved;
                // The archive folder is the application data folder and the file's relative
                // directory path joined by plain string concatenation, so the relative path has to
                // bring its own separator.
                _archive = new HockeyArchive(_application.AppDataFolder + _recievedFile.RelativeDirectoryPath);

                // On an invalid archive a warning is shown whose confirm action navigates back,
                // the archive exception is logged when there is one, and the method returns before
                // the change handlers are attached.
                if (!_archive.IsValid)
                {
                    _warningDialog.Show(Localizator.GetTranslationByKey("Corrupted_File_Title"),
                                        Localizator.GetTranslationByKey("Corrupted_File_Message"),
                                        () =>
                                        {
                                            _requestNavigation.Invoke("Back", null);
                                        });

                    if (_archive.Exception != null)
                    {
                        _logger.LogError(_archive.Exception, "Error while parsing archive.");
                    }

                    return;
                }

                // Received packages are read-only. For archive packages of type Single or
                // DownlodablePackage the SelectedPackage setter already fills scenes and lines
                // from the archive; the following lines fill them again from the same archive,
                // which also covers the package types that updateSelectedPackage skips.
                CanEditPackage = false;
                SelectedPackage = _archive.Package;
                // Null when the archive has no date, since the null-conditional call then yields
                // null.
                FormatttedCalendarDate = _archive.Date?.ToString(UserSettings.DateFormat);
                ScenesInSelectedPackage = new ObservableCollection<SceneInPackage>(_archive.Package.ScenesInPackage);

                if (_archive.Package.Team != null)
                {
                    // Empty lineup lines are left out of both the line list and the derived player
                    // list.
                    var lineupItems = _archive.Package.Team.Lineup.Where(x => !x.IsEmpty);
                    LinesInSelectedPackage = new ObservableCollection<Line>(lineupItems);
                    TeamInSelectedPackage = _archive.Package.Team;
                    PlayersInSelectedPackage = RosterHelpers.GetPlayersFromLines(lineupItems);
                }
            }
            else if (parameters[0] is Article)
            {
                // For shop packages, edit rights come from the user's membership in the article's
                // organisation, and the local copy is loaded or downloaded below.
                PackageSourceType = PackageSource.Shop;

                _article = parameters[0] as Article;
                // Set before productionreadyChangedHandler is attached at the end of this method,
                // so the initial value does not count as a change.
                ProductionReadyArticle = _article.ProductionReady;
                MemberInSelectedOrganisation = UserSettings.Organisations.FirstOrDefault(x => x.OrganisationUid == _article.OrganisationUid);

                // A coach application whose membership type is listed in
                // Const.AllowCreatePackageForMemberType may set the article production ready even
                // when it cannot edit the package.
                if (UserSettings.ApplicationType == ApplicationType.Coach &&
                    MemberInSelectedOrganisation != null && 
                    Const.AllowCreatePackageForMemberType.Contains(MemberInSelectedOrganisation.MemberType))
                {
                    CanSetArticleToProductionReady = true;
                }

                if (MemberInSelectedOrganisation != null)
                {
                    // Only WebmasterAdmin and ContentManager members may edit; no matching
                    // organisation membership means read-only.
                    CanEditPackage = MemberInSelectedOrganisation.MemberType == OrganisationMemberType.WebmasterAdmin ||
                                     MemberInSelectedOrganisation.MemberType == OrganisationMemberType.ContentManager;
                }
                else
                {
                    CanEditPackage = false;
                }

                var isUpdateAvalilable = (bool)parameters[1];
                // Looks up the locally stored package for the article; null means it has not been
                // downloaded yet.
                var article = _articleRepository.GetPackage(_article);

                // 1.) Get package localy
                if (article == null)
                {
                    // Confirming starts the download without overwriting local changes, and both
                    // other actions navigate back. The method returns without attaching change
                    // handlers; downloadArticle attaches them once the package is stored.
                    _optionDialogPresenter.Show(Localizator.GetTranslationByKey("Download_Package_Title"),
                                                Localizator.GetTranslationByKey("Download_Package_Message"),
                                                Localizator.GetTranslationByKey("Yes_Text"),
                                                Localizator.GetTranslationByKey("No_Text"),
                                                () => { downloadArticle(_article, false); },
                                                () => { _requestNavigation.Invoke("Back", null); },
                                                () => { _requestNavigation.Invoke("Back", null); });
                    return;
                }

                // The local package is shown at once by the assignment below while this dialog is
                // open; confirming may later replace it by downloading again.
                if (isUpdateAvalilable)
                {
                    _optionDialogPresenter.Show(Localizator.GetTranslationByKey("Update_Available_Ttile"),
                                                Localizator.GetTranslationByKey("Update_Available_Message"),
                                                Localizator.GetTranslationByKey("Yes_Text"),
                                                Localizator.GetTranslationByKey("No_Text"),
                                                () =>
                                                {
                                                    // without task we crash in mobile version!
                                                    MainThreadTaskScheduler.ScheduleTask(() =>
                                                    {
                                                        // Asked only when some shown scene has local edits:
                                                        // the first action overwrites them and the second
                                                        // keeps them. With no edited scene the download
                                                        // overwrites directly.
                                                        if (ScenesInSelectedPackage.Any(x => x.IsEdited))
                                                        {
                                                            _optionDialogPresenter.Show(Localizator.GetTranslationByKey("Overwrite_Package_Changes_Ttile"),
                                                                                        Localizator.GetTranslationByKey("Overwrite_Package_Changes_Message"),
                                                                                        Localizator.GetTranslationByKey("Overwrite_Package_Changes_Yes_Text"),
                                                                                        Localizator.GetTranslationByKey("Overwrite_Package_Changes_No_Text"),
                                                                                        () => { downloadArticle(_article, true); },
                                                                                        () => { downloadArticle(_article, false); });
                                                        }
                                                        else
                                                        {
                                                            downloadArticle(_article, true);
                                                        }
                                                    }, 100);
                                                });
                }

                // 3.) Show local package
                SelectedPackage = article;
            }
            else
            {
                // Reached when parameters[0] is none of the three accepted types.
                throw new ArgumentException("Argument is not of a compatible type");
            }

            // Cleared after loading so the load steps above do not count as edits; the handlers
            // attached next track only later changes and are detached again in NavigateFrom.
            _scenesInPackageHasChanges = false;
            _packageHasChanges = false;
            SelectedPackage.PropertyChanged += packageChangeHandler;
            this.PropertyChanged += productionreadyChangedHandler;
        }

        /// <summary>
        /// Lets navigation proceed at once; saving happens later in NavigateFrom.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom.Invoke();
        }

        /// <summary>
        /// Handlers are detached before saving, so clearing the data afterwards does not mark
        /// anything as changed. Only packages the user may edit or set production-ready are saved,
        /// and navigation ends in the save continuation.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            // SelectedPackage can already be null here, for example after the delete or clear-data
            // commands, so the handler is removed only when a package is set.
            if (SelectedPackage != null)
            {
                SelectedPackage.PropertyChanged -= packageChangeHandler;
            }
            this.PropertyChanged -= productionreadyChangedHandler;

            // save package if user may have rights to do so
            if (CanEditPackage || CanSetArticleToProductionReady)
            {
                // clearViewModelData runs only in the continuation, after the data has been
                // written, because it sets SelectedPackage to null and empties the scene list that
                // saving reads. For shop packages the continuation runs only after the shop
                // service reports success.
                savePackage(() =>
                {
                    clearViewModelData();
                    navigationEnded();
                });
            }
            else
            {
                clearViewModelData();
                navigationEnded();
            }
        }

        #endregion

        #region private methods

        #region executions

        private void execute_AddTeam(object o)
        {
            _requestNavigation("AddTeam", new object[] { SelectedPackage });
        }

        /// <summary>
        /// Offered only for locally created packages without a team; refreshLines sets
        /// LinesInSelectedPackage to null when the repository returns no team.
        /// </summary>
        private bool canExecute_AddTeam(object o)
        {
            return LinesInSelectedPackage == null && PackageSourceType == PackageSource.Created;
        }
        
        private void execute_CreatePdf(object o)
        {
            // Expired coaches are sent to the purchase window with a message key instead of
            // getting a PDF.
            if (UserSettings.UserRight == UserRight.ExpiredCoach)
            {
                _requestNavigation("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_PDF_Only_Available_For_Paid_Coach_Users") });
                return;
            }

            // A new temporary path with the pdf extension; both format choices below write to it
            // and then open it.
            var pdfFilePath = _application.GetTemporaryFilePath("pdf");

            // For packages not read from an archive, the package model is brought up to date
            // first: the continuation copies the shown scene order, the team, its lines and its
            // players into SelectedPackage, which the PDF service then reads.
            if (_archive == null)
            {
                savePackage(() =>
                {
                    _selectedPackage.ScenesInPackage = _scenesInSelectedPackage.ToList();
                    _selectedPackage.Team = _packageRepository.GetTeamInPackage(_selectedPackage);

                    if (_selectedPackage.Team != null)
                    {
                        _selectedPackage.Team.Lineup = _linesInSelectedPackage.ToList();
                        _selectedPackage.Team.Players = _teamRepository.GetAllPlayersInTeam(_selectedPackage.Team).ToList();
                    }
                });
            }

            // The first action builds the normal layout and the second the compact one. Both pass
            // the archive's package with the archive for received files, or SelectedPackage with a
            // null archive otherwise, together with the calendar date.
            _optionDialogPresenter.Show(Localizator.GetTranslationByKey("Choose_PDF_Format_Ttile"),
                                        Localizator.GetTranslationByKey("Choose_PDF_Format_Message"),
                                        Localizator.GetTranslationByKey("Normal_PDF_Text"),
                                        Localizator.GetTranslationByKey("Compact_PDF_Text"),
                                        () =>
                                        {
                                            _pdfService.PackageToPdf(pdfFilePath,
                                                                     _archive == null ? _selectedPackage : _archive.Package,
                                                                     _calendarDate,
                                                                     _archive);

                                            _pdfPresenter.Show(pdfFilePath, "package");
                                        },
                                        () =>
                                        {
                                            _pdfService.PackageToPdfCompact(pdfFilePath,
                                                                            _archive == null ? _selectedPackage : _archive.Package,
                                                                            _calendarDate,
                                                                            _archive);

                                            _pdfPresenter.Show(pdfFilePath, "package");
                                        });
        }

        /// <summary>
        /// PDF export needs a selected package of type Single with at least one shown scene; for
        /// locally loaded Single packages hidden scenes are already filtered out of that list.
        /// </summary>
        private bool canExecute_CreatePdf(object o)
        {
            if (_selectedPackage == null)
            {
                return false;
            }

            if (SelectedPackage.Type != PackageType.Single)
            {
                return false;
            }

            if (_scenesInSelectedPackage.Count == 0)
            {
                return false;
            }

            return true;
        }

        private void execute_DeletePackage(object o)
        {
            // Title and message keys depend on IsPackageInCalendar. On confirm, a received file is
            // removed as a downloaded package, a calendar entry is removed by the package Id, and
            // otherwise the package itself is removed; the received check comes first.
            _optionDialogPresenter.Show(Localizator.GetTranslationByKey(IsPackageInCalendar ? "Remove_Package_Title" : "Delete_Package_Title"),
                                        Localizator.GetTranslationByKey(IsPackageInCalendar ? "Remove_Package_Message" : "Delete_Package_Message"),
                                        Localizator.GetTranslationByKey("Yes_Text"),
                                        Localizator.GetTranslationByKey("No_Text"),
                                        () =>
                                        {
                                            if (PackageSourceType == PackageSource.Recieved)
                                            {
                                                _recievedFileRepository.RemoveDownoadedPackage(_recievedFile);
                                            }
                                            else if (IsPackageInCalendar)
                                            {
                                                _packageInCalendarRepository.Remove(_packageInCalendarRepository.GetById(SelectedPackage.Id));
                                            }
                                            else
                                            {
                                                _packageRepository.Remove(_selectedPackage);
                                            }

                                            // Setting null clears the scene list before navigating
                                            // back; if NavigateFrom follows, it finds no package
                                            // to detach the handler from.
                                            SelectedPackage = null;
                                            _requestNavigation("Back", new object[] { });
                                        });
        }

        /// <summary>
        /// Deleting is refused for downloadable packages, downloadable groups, NaP and received
        /// groups; every other type, including Single, passes.
        /// </summary>
        private bool canExecute_DeletePackage(object o)
        {
            if (SelectedPackage == null)
            {
                return false;
            }

            if (SelectedPackage.Type == PackageType.DownlodablePackage)
            {
                return false;
            }

            if (SelectedPackage.Type == PackageType.DownlodableGroup)
            {
                return false;
            }

            if (SelectedPackage.Type == PackageType.NaP)
            {
                return false;
            }

            if (SelectedPackage.Type == PackageType.RecievedGroup)
            {
                return false;
            }

            return true;
        }

        private void execute_MoveSceneUp(object o)
        {
            // IndexOf gives -1 when nothing is selected, and the first scene cannot move up, so
            // both cases return at the guard.
            var currentIndex = _scenesInSelectedPackage.IndexOf(SelectedSceneInPackage);

            if (currentIndex <= 0)
            {
                return;
            }

            // Example: scenes [A, B, C] with C selected at index 2 become [A, C, B], C stays
            // selected at index 1, and Order is rewritten as 1, 2, 3.
            var swapedElement = _scenesInSelectedPackage[currentIndex - 1];
            _scenesInSelectedPackage[currentIndex - 1] = _scenesInSelectedPackage[currentIndex];
            _scenesInSelectedPackage[currentIndex] = swapedElement;
            SelectedSceneInPackage = _scenesInSelectedPackage[currentIndex - 1];

            // Order is rewritten 1-based for the whole list after each move, and the scene dirty
            // flag makes the next save write the new order.
            for (int i = 0; i < _scenesInSelectedPackage.Count; i++)
            {
                _scenesInSelectedPackage[i].Order = i + 1;
            }
            _scenesInPackageHasChanges = true;
        }

        /// <summary>
        /// Only needs edit rights; the execute method itself ignores moves that are not possible.
        /// </summary>
        private bool canExecute_MoveSceneUp(object o)
        {
            return CanEditPackage;
        }

        private void execute_MoveSceneDown(object o)
        {
            int currentIndex = _scenesInSelectedPackage.IndexOf(SelectedSceneInPackage);

            // An index of -1 (no selection) and the last scene both return without changes.
            if (currentIndex < 0 || currentIndex >= _scenesInSelectedPackage.Count - 1)
            {
                return;
            }

            // Example: [A, B, C] with A selected at index 0 becomes [B, A, C] with A selected at
            // index 1; with C selected the guard returns first.
            var swapedElement = _scenesInSelectedPackage[currentIndex + 1];
            _scenesInSelectedPackage[currentIndex + 1] = _scenesInSelectedPackage[currentIndex];
            _scenesInSelectedPackage[currentIndex] = swapedElement;
            SelectedSceneInPackage = _scenesInSelectedPackage[currentIndex + 1];

            for (int i = 0; i < _scenesInSelectedPackage.Count; i++)
            {
                _scenesInSelectedPackage[i].Order = i + 1;
            }
            _scenesInPackageHasChanges = true;
        }

        private bool canExecute_MoveSceneDown(object o)
        {
            return CanEditPackage;
        }

        private void execute_RemoveTeam(object o)
        {
            // The team link is removed in the repository at once, not on save; clearing the lines
            // makes canExecute_RemoveTeam false and canExecute_AddTeam true.
            _packageRepository.RemoveTeamFromPackage(SelectedPackage);
            SelectedLineInPackage = null;
            LinesInSelectedPackage = null;
            TeamInSelectedPackage = null;
        }

        private bool canExecute_RemoveTeam(object o)
        {
            // Offered only for locally created packages that have lines loaded.
            return LinesInSelectedPackage != null && PackageSourceType == PackageSource.Created;
        }

        private void execute_RestoreScene(object o)
        {
            // A hidden scene whose preview and file still exist on disk is restored locally by
            // clearing IsHidden and updating the repository, and both commands that depend on the
            // scene are refreshed. Every other case downloads the scene from the server.
            if (SelectedSceneInPackage.IsHidden)
            {
                if (File.Exists(SelectedScenePreview) && File.Exists(SelectedSceneFile))
                {
                    SelectedSceneInPackage.IsHidden = false;
                    _sceneRepository.Update(SelectedSceneInPackage);

                    RestoreSceneCommand.UpdateCanExecute();
                    OpenPreviewCommand.UpdateCanExecute();
                    return;
                }
            }

            restoreSceneFromServer(SelectedSceneInPackage);
        }

        private bool canExecute_RestoreScene(object o)
        {
            // Restore is only offered in downloadable packages with a selected scene: when the
            // scene is hidden, when a purchased scene was edited, or when its preview or file is
            // missing on disk.
            if (_selectedSceneInPackage != null &&
                _selectedPackage != null &&
                _selectedPackage.Type == PackageType.DownlodablePackage)
            {
                // file does not exist in portal anymore
                if (SelectedSceneInPackage.IsHidden)
                {
                    return true;
                }

                // file has been removed in previous portal sync
                if ((_selectedSceneInPackage.Flags & SceneFlags.Purchased) == SceneFlags.Purchased &&
                    _selectedSceneInPackage.IsEdited)
                {
                    return true;
                }

                // File was removed by user somehow, so we offer a restore option
                if (!File.Exists(SelectedScenePreview) || !File.Exists(SelectedSceneFile))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        private void execute_RemoveScene(object o)
        {
            // The index is read before removal to choose the next selection, and the minutes
            // handler is detached so the removed scene no longer updates the statistics.
            int currentIndex = _scenesInSelectedPackage.IndexOf(SelectedSceneInPackage);
            SelectedSceneInPackage.PropertyChanged -= minutesChangedHandler;
            _scenesInSelectedPackage.Remove(SelectedSceneInPackage);

            // Example with [A, B, C]: removing A (index 0) selects B; removing B (index 1) leaves
            // [A, C] and selects C at index 1; removing C (index 2) is past the end, so B at index
            // 1 is selected. When the last scene goes, no branch runs and the selection is left as
            // it was.
            if (currentIndex == 0 && _scenesInSelectedPackage.Count > 0)
            {
                SelectedSceneInPackage = _scenesInSelectedPackage[0];
            }
            else if (currentIndex > _scenesInSelectedPackage.Count - 1 && _scenesInSelectedPackage.Count > 0)
            {
                SelectedSceneInPackage = _scenesInSelectedPackage[currentIndex - 1];
            }
            else if (_scenesInSelectedPackage.Count > 0)
            {
                SelectedSceneInPackage = _scenesInSelectedPackage[currentIndex];
            }

            // The removal only changes the shown list; it reaches the repository through
            // UpdateSceneInPackage on the next save, after Order is renumbered from 1.
            for (int i = 0; i < _scenesInSelectedPackage.Count; i++)
            {
                _scenesInSelectedPackage[i].Order = i + 1;
            }
            _scenesInPackageHasChanges = true;

            // Both statistics are recomputed from the remaining scenes.
            AttributesStatistics = PackageAttributesStatistics.CalculateFromScenes(_scenesInSelectedPackage.Cast<Scene>().ToList());
            PackageStatistics = PackageStatistics.CalculateFromScenes(ScenesInSelectedPackage);
        }

        private bool canExecute_RemoveScene(object o)
        {
            return CanEditPackage;
        }

        private void execute_OpenPreview(object o)
        {
            // Received packages read scenes from the archive files and other sources use the scene
            // repository; both need a selected scene, which canExecute_OpenPreview checks.
            if (PackageSourceType == PackageSource.Recieved)
            {
                switch (SelectedSceneInPackage.Type)
                {
                    case SceneType.Animation:
                        // Animations are deserialized from the archive file; when the creator
                        // presenter does not support the model, an outdated-app warning is shown
                        // instead.
                        var spielfeld_DataModel = _modelSerializer.Deserialize(_archive.GetSceneFilePath(SelectedSceneInPackage));

                        if (_creatorPresneter.SupportsModel(spielfeld_DataModel))
                        {
                            _creatorPresneter.Show(SelectedSceneInPackage, spielfeld_DataModel, _archive.GetAudioCommentFilePath(SelectedSceneInPackage));
                        }
                        else
                        {
                            _warningDialog.Show(Localizator.GetTranslationByKey("App_Outdated_Title"), Localizator.GetTranslationByKey("App_Outdated_Message"));
                        }
                        break;

                    case SceneType.Picture:
                        _imagePresenter.Show(_archive.GetSceneFilePath(SelectedSceneInPackage));
                        break;

                    case SceneType.Video:
                        // No animation model is passed for archive videos, while the local branch
                        // passes the repository's GetAnimation2 result.
                        _creatorPresneter.ShowVideo(null, _archive.GetSceneFilePath(SelectedSceneInPackage), _archive.GetAudioCommentFilePath(SelectedSceneInPackage));
                        break;
                }
            }
            else
            {
                switch (SelectedSceneInPackage.Type)
                {
                    case SceneType.Animation:
                        var spielfeld_DataModel = _sceneRepository.GetAnimation(SelectedSceneInPackage);

                        if (_creatorPresneter.SupportsModel(spielfeld_DataModel))
                        {
                            _creatorPresneter.Show(SelectedSceneInPackage, spielfeld_DataModel, _sceneRepository.GetAudioCommentPath(SelectedSceneInPackage));
                        }
                        else
                        {
                            _warningDialog.Show(Localizator.GetTranslationByKey("App_Outdated_Title"), Localizator.GetTranslationByKey("App_Outdated_Message"));
                        }
                        break;

                    case SceneType.Picture:
                        _imagePresenter.Show(_sceneRepository.GetPreviewPath(SelectedSceneInPackage));
                        break;

                    case SceneType.Video:
                        _creatorPresneter.ShowVideo(_sceneRepository.GetAnimation2(SelectedSceneInPackage), _sceneRepository.GetVideo(SelectedSceneInPackage), _sceneRepository.GetAudioCommentPath(SelectedSceneInPackage));
                        break;
                }
            }

            // Logged after every preview request, including when the outdated-app warning was
            // shown instead.
            _eventLogger.Log("FileOpened", "Type", SelectedSceneInPackage.Type.ToString());
        }

        private bool canExecute_OpenPreview(object o)
        {
            if (_selectedSceneInPackage == null)
            {
                return false;
            }

            return true;
        }

        private void execute_RefreshLines(object o)
        {
            // Reloads the team and lines from the repository and warns when no lines remain.
            refreshLines();

            if (LinesInSelectedPackage == null || LinesInSelectedPackage.Count == 0)
            {
                _warningDialog.Show(
                    "",
                    Localizator.GetTranslationByKey("No_Lines_In_Team_Message"));
            }
        }

        private void execute_SharePackage(object o)
        {
            // Users who may not share are sent to the purchase window instead.
            if (!this._shareHelper.CanShare())
            {
                _requestNavigation("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Sharing_Packages_Only_Available_For_Paid_Coach_Users") });
                return;
            }

            // Saves first, then checks every shown scene for its file and preview on disk, and for
            // its audio comment when the repository returns a path. The first scene with a missing
            // file stops the share and is named in the message; only when all pass is the "Share"
            // target opened with the package.
            savePackage(() =>
            {
                foreach (var scene in ScenesInSelectedPackage)
                {
                    var sceneFile = _sceneRepository.GetFilePath(scene);
                    var scenePreview = _sceneRepository.GetPreviewPath(scene);
                    var audioComment = _sceneRepository.GetAudioCommentPath(scene);

                    if (!File.Exists(sceneFile) ||
                        !File.Exists(scenePreview) ||
                        (audioComment != null && !File.Exists(audioComment)))
                    {
                        _warningDialog.Show(Localizator.GetTranslationByKey("Corrupted_File_In_Package_Title"), string.Format(Localizator.GetTranslationByKey("Corrupted_File_In_Package_Message"), scene.Name));
                        return;
                    }
                }

                _requestNavigation("Share", new object[] { SelectedPackage });
            });
        }

        private bool canExecute_SharePackage(object o)
        {
            // Sharing is offered for created packages only; received and shop packages are
            // excluded.
            if (SelectedPackage == null)
            {
                return false;
            }

            if (PackageSourceType == PackageSource.Recieved ||
                PackageSourceType == PackageSource.Shop)
            {
                return false;
            }

            return true;
        }
        
        private void execute_ClonePackage(object o)
        {
            _optionDialogPresenter.Show(Localizator.GetTranslationByKey("Clone_Package_Title"),
                                        Localizator.GetTranslationByKey("Clone_Package_Message"),
                                        Localizator.GetTranslationByKey("Yes_Text"),
                                        Localizator.GetTranslationByKey("No_Text"),
                                        () =>
                                        {
                                            // Cloning does not change the shown package or
                                            // navigate.
                                            _packageRepository.CloneAsLocalPackage(SelectedPackage);
                                        });
        }

        private bool canExecute_ClonePackage(object o)
        {
            // Only for shop packages whose organisation the user belongs to.
            return MemberInSelectedOrganisation != null && PackageSourceType == PackageSource.Shop;
        }

        private void execute_ClearLocalPackageData(object o)
        {
            // Mobile and desktop use different title and message keys. Confirming clears the
            // article data by the package Uid, then clears the selection and navigates back.
            _optionDialogPresenter.Show(
                _application.IsMobileVersion ? Localizator.GetTranslationByKey("Mobile_Clear_Local_Package_Data_Title") : Localizator.GetTranslationByKey("Clear_Local_Package_Data_Title"),
                _application.IsMobileVersion ? Localizator.GetTranslationByKey("Mobile_Clear_Local_Package_Data_Message") : Localizator.GetTranslationByKey("Clear_Local_Package_Data_Message"),
                Localizator.GetTranslationByKey("Yes_Text"),
                Localizator.GetTranslationByKey("No_Text"),
                () =>
                {
                    _articleRepository.ClearData(SelectedPackage.Uid);
                    SelectedPackage = null;
                    _requestNavigation("Back", new object[] { });
                });
        }

        private bool canExecute_ClearLocalPackageData(object o)
        {
            // Needs a package with a non-zero Uid, since the clear is keyed by Uid.
            return SelectedPackage != null && SelectedPackage.Uid != 0;
        }

        #endregion

        #region event handler

        void minutesChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            // Only a change of the Minutes property counts: the package's scene list is replaced
            // with the shown list, the package statistics are recomputed and the scene dirty flag
            // is set.
            if (args.PropertyName.Equals("Minutes"))
            {
                SelectedPackage.ScenesInPackage = ScenesInSelectedPackage.ToList();
                PackageStatistics = PackageStatistics.CalculateFromScenes(ScenesInSelectedPackage);
                _scenesInPackageHasChanges = true;
            }
        }

        void packageChangeHandler(object sender, PropertyChangedEventArgs args)
        {
            // Any property change of the package marks it changed, whatever the property name.
            _packageHasChanges = true;
        }

        void productionreadyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            // This handler sees the notifications of every property of this view model, so the
            // name is checked and only ProductionReadyArticle counts as a package change.
            if (args.PropertyName == nameof(this.ProductionReadyArticle))
            {
                _packageHasChanges = true;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Runs after NavigateFrom has detached the handlers, so the null assignments here do not
        /// mark anything changed. Setting ProductionReadyArticle to null leaves the article
        /// untouched, and setting SelectedPackage to null empties the scene list through
        /// updateSelectedPackage.
        /// </summary>
        private void clearViewModelData()
        {
            // The collections are emptied in place; _linesInSelectedPackage may be null when the
            // package has no team.
            _scenesInSelectedPackage.Clear();
            _linesInSelectedPackage?.Clear();
            MemberInSelectedOrganisation = null;
            ProductionReadyArticle = null;
            TeamInSelectedPackage = null;
            SelectedPackage = null;
            SelectedSceneInPackage = null;
            SelectedScenePreview = null;
            SelectedSceneFile = null;
            CanSetArticleToProductionReady = false;
        }

        /// <summary>
        /// Runs at the start of NavigateTo. Unlike clearViewModelData it replaces the scene list
        /// with a new collection and also clears the archive, the calendar date and the calendar
        /// flag, which updateSelectedPackage sets only when an entry exists.
        /// </summary>
        private void resetViewModelData()
        {
            _archive = null;
            _calendarDate = null;
            IsPackageInCalendar = false;
            SelectedPackage = null;
            SelectedLineInPackage = null;
            ScenesInSelectedPackage = new ObservableCollection<SceneInPackage>();
            LinesInSelectedPackage = null;
            TeamInSelectedPackage = null;
            SelectedScenePreview = null;
            SelectedSceneFile = null;
            FormatttedCalendarDate = null;
            MemberInSelectedOrganisation = null;
            CanSetArticleToProductionReady = false;
        }

        /// <summary>
        /// Detaches minutesChangedHandler from the current scenes before clearing, then attaches it
        /// to each new scene, so scenes shown through this method are subscribed once and scenes
        /// that leave the list stop updating the statistics.
        /// </summary>
        protected void updateScenesList(IEnumerable<SceneInPackage> scenes)
        {
            foreach (var scene in _scenesInSelectedPackage)
            {
                scene.PropertyChanged -= minutesChangedHandler;
            }

            _scenesInSelectedPackage.Clear();

            foreach (var scene in scenes)
            {
                scene.PropertyChanged += minutesChangedHandler;
                _scenesInSelectedPackage.Add(scene);
            }
        }

        /// <summary>
        /// Starts by emptying the list, so a null package or a package type other than Single and
        /// DownlodablePackage shows no scenes. For the two handled types it fills scenes from the
        /// archive or the repository, selects the first scene, copies the list back into the
        /// package and computes both statistics.
        /// </summary>
        protected virtual void updateSelectedPackage()
        {
            ScenesInSelectedPackage.Clear();

            if (SelectedPackage == null)
            {
                return;
            }

            if (SelectedPackage.Type == PackageType.Single || SelectedPackage.Type == PackageType.DownlodablePackage)
            {
                // Read from the repository for both handled types; received packages use the
                // archive below instead.
                var storedScenes = _packageRepository.GetAllScenesInPackage(SelectedPackage);

                // show all scenes in downloadable package - hidden scenes won't be changed on sync
                // and inform a user by showing extra indicator
                if (SelectedPackage.Type == PackageType.Single)
                {
                    storedScenes = storedScenes.Where(x => !x.IsHidden);
                }

                // If we display a package from recieved file, we dont want to have changes
                // on the package.
                if (PackageSourceType == PackageSource.Recieved)
                {
                    // Lines from a received archive are filtered like local ones, and the first
                    // line is selected.
                    updateScenesList(_archive.Package.ScenesInPackage);

                    if (_archive.Package.Team != null)
                    {
                        var lineupItems = _archive.Package.Team.Lineup.Where(x => !x.IsEmpty);
                        LinesInSelectedPackage = new ObservableCollection<Line>(lineupItems);
                        SelectedLineInPackage = LinesInSelectedPackage.FirstOrDefault();
                        TeamInSelectedPackage = _archive.Package.Team;
                        PlayersInSelectedPackage = RosterHelpers.GetPlayersFromLines(lineupItems);
                    }
                }
                else
                {
                    updateScenesList(storedScenes);
                    // Local packages load their team and lines from the repository as well.
                    refreshLines();
                }

                // Selecting triggers updateSelectedScene; an empty list selects null.
                SelectedSceneInPackage = ScenesInSelectedPackage.FirstOrDefault();

                // The package model gets the same list that is shown, which the PDF command and
                // the statistics then use.
                SelectedPackage.ScenesInPackage = ScenesInSelectedPackage.ToList();
                PackageStatistics = PackageStatistics.CalculateFromScenes(ScenesInSelectedPackage);
                AttributesStatistics = PackageAttributesStatistics.CalculateFromScenes(ScenesInSelectedPackage.Cast<Scene>().ToList());

                // The calendar entry is looked up by the package Id; when none is found, the date
                // and flag keep their previous values, which NavigateTo resets at its start.
                var packageInCalendar = _packageInCalendarRepository.GetById(SelectedPackage.Id);

                if (packageInCalendar != null)
                {
                    FormatttedCalendarDate = packageInCalendar.Date.ToString(UserSettings.DateFormat);
                    _calendarDate = packageInCalendar.Date;
                    IsPackageInCalendar = true;
                }
            }
        }

        private void updateSelectedScene()
        {
            // Paths come from the archive for received packages and from the repository otherwise;
            // without a selection the paths are null and the about text empty.
            if (_selectedSceneInPackage != null)
            {
                if (PackageSourceType == PackageSource.Recieved)
                {
                    SelectedScenePreview = _archive.GetScenePreviewPath(_selectedSceneInPackage);
                    SelectedSceneFile = _archive.GetSceneFilePath(_selectedSceneInPackage);
                }
                else
                {
                    SelectedScenePreview = _sceneRepository.GetPreviewPath(_selectedSceneInPackage);
                    SelectedSceneFile = _sceneRepository.GetFilePath(_selectedSceneInPackage);
                }

                AboutSelectedScene = getAboutScene(SelectedSceneInPackage);
            }
            else
            {
                SelectedScenePreview = null;
                SelectedSceneFile = null;
                AboutSelectedScene = "";
            }

            // The restore message only applies to purchased scenes in downloadable packages:
            // hidden scenes get the deleted message, edited scenes the edited message, others
            // none. Other scenes get an empty message, and with no package or no scene the message
            // is left unchanged.
            if (SelectedPackage != null && SelectedSceneInPackage != null)
            {
                if (SelectedPackage.Type == PackageType.DownlodablePackage &&
                    (SelectedSceneInPackage.Flags & SceneFlags.Purchased) == SceneFlags.Purchased)
                {
                    if (_selectedSceneInPackage.IsHidden)
                    {
                        RestoreMessage = Localizator.GetTranslationByKey("Restore_Deleted_File_Message");
                    }
                    else if (_selectedSceneInPackage.IsEdited)
                    {
                        RestoreMessage = Localizator.GetTranslationByKey("Restore_Edited_File_Message");
                    }
                    else
                    {
                        RestoreMessage = "";
                    }

                    return;
                }

                RestoreMessage = "";
            }
        }
        
        /// <summary>
        /// Runs inside a cancelable progress view: the package archive is downloaded, the
        /// organisation's tags are fetched, and then the archive is checked, stored and shown.
        /// overwitePackageChanges decides whether scenes with local edits are replaced by the
        /// downloaded versions or kept.
        /// </summary>
        private void downloadArticle(Article article, bool overwitePackageChanges)
        {
            _progressPresenter.Show(new ProgresPresenterOptions()
            {
                Title = Localizator.GetTranslationByKey("Downloading_Package_Title"),
                CanBeCanceled = true
            },
            (cancelationToken, progress, completed) =>
            {
                // Canceling navigates back only when no package is shown yet, which is the
                // first-download case; during an update the local package stays on screen.
                cancelationToken.Canceled += () =>
                {
                    if (SelectedPackage == null)
                    {
                        _requestNavigation("Back", null);
                    }
                };

                progress.Report(Localizator.GetTranslationByKey("Connecting_To_Server_Message"));

                _shopService.DownloadPackage(article, cancelationToken, (path) =>
                {
                    _shopService.GetTagsInOrganisation(article.OrganisationUid, (organisationTags) =>
                    {
                        // The progress view is closed before the archive is checked, so the later
                        // dialogs appear without it.
                        completed();

                        // The downloaded file at path is opened as an archive together with the
                        // application's temporary folder.
                        var importedPackage = new HockeyArchive(path, _application.TemporaryFolderPath);

                        if (!importedPackage.IsValid)
                        {
                            _logger.LogError(importedPackage.Exception, "Error during package improt.");
                            _warningDialog.ShowTranslated("Import_Package_Problem_Ttitle", "Import_Package_Problem_Message",
                                  () => { _requestNavigation("Back", null); });
                            return;
                        }

                        // Every scene needs both its file and its preview inside the archive;
                        // audio comments are not checked. Any missing file is logged per scene in
                        // one message and the import stops with a warning that navigates back.
                        var missingFiles = new List<SceneInPackage>();

                        foreach (var sceneInPackage in importedPackage.Package.ScenesInPackage)
                        {
                            if (!File.Exists(importedPackage.GetSceneFilePath(sceneInPackage)) ||
                                !File.Exists(importedPackage.GetScenePreviewPath(sceneInPackage)))
                            {
                                missingFiles.Add(sceneInPackage);
                            }
                        }

                        if (missingFiles.Any())
                        {
                            _logger.LogError(string.Join(Environment.NewLine, missingFiles.Select(x => $"Scene {x.Name} with uid {x.Uid} has a missing file.").ToArray()));
                            _warningDialog.ShowTranslated("Import_Package_Problem_Ttitle", "Import_Package_Problem_Message",
                                                          () => { _requestNavigation("Back", null); });
                            return;
                        }

                        var package = importedPackage.Package;
                        // For now, as packages from the portal are "Single" packages by default, we should change the type to "Download" here so the packages will be handled properly later.
                        package.Type = PackageType.DownlodablePackage;

                        // All database writes below share one synchronization transaction; an
                        // exception before Commit skips it and ends in the catch block.
                        using (var transaction = _synchronizationService.BeginTransaction())
                        {
                            try
                            {
                                HashSet<string> newTags = new HashSet<string>();
                                // A package with the same Uid is updated in place, taking only the
                                // downloaded name, description and keypoints, and the article row
                                // is updated; otherwise the article and the package are both added
                                // and the downloaded package becomes the stored one.
                                var existingPackage = _packageRepository.GetByUid(package.Uid);

                                if (existingPackage != null)
                                {
                                    existingPackage.Name = package.Name;
                                    existingPackage.Description = package.Description;
                                    existingPackage.Keypoints = package.Keypoints;
                                    _packageRepository.Update(existingPackage);
                                    _articleRepository.Update(article);
                                }
                                else
                                {
                                    _articleRepository.Add(article);
                                    _packageRepository.Add(package);
                                    existingPackage = package;
                                }

                                var updatedScenes = new List<Scene>();
                                var newScenes = new List<Scene>();
                                var keptScenes = new List<Scene>();

                                for (int i = 0; i < package.ScenesInPackage.Count; i++)
                                {
                                    // Every incoming scene is marked Purchased, adds its tags to
                                    // newTags and gets Order set to its 0-based position in the
                                    // downloaded package.
                                    var scene = package.ScenesInPackage[i];
                                    var existingScene = _sceneRepository.GetByUid(scene.Uid);
                                    scene.Flags = SceneFlags.Purchased;

                                    if (scene.Tags != null)
                                    {
                                        newTags.UnionWith(scene.Tags);
                                    }

                                    scene.Order = i;

                                    if (existingScene != null)
                                    {
                                        // An existing scene is replaced when it has no local edits
                                        // or when overwriting was chosen; the incoming scene takes
                                        // over its Id and IsHidden flag, so hidden scenes stay
                                        // hidden after an update.
                                        if (!existingScene.IsEdited || (existingScene.IsEdited && overwitePackageChanges))
                                        {
                                            scene.Id = existingScene.Id;
                                            scene.Flags = SceneFlags.Purchased;
                                            scene.IsHidden = existingScene.IsHidden;

                                            // only set tags of an incoming scene if the scene was created by user, not from portal
                                            // but merge in any ciase the tags if the overwite all changes flag is set - in this case we overwrite
                                            // all local changes and if the user has changed a scene and removed a user tag, the removed
                                            // tag may be oot in the packages file, so we need to merge it in to breack the offline work.
                                            if (scene.OrganisationUid == article.OrganisationUid && overwitePackageChanges)
                                            {
                                                // With overwriting and a scene from the article's
                                                // organisation, the organisation's tags are taken
                                                // only from the downloaded scene while other local
                                                // tags survive; otherwise both tag lists are merged.
                                                scene.Tags = MergeTagsAndOverwritePortalTags(scene, existingScene, organisationTags);
                                            }
                                            else
                                            {
                                                scene.Tags = MergeTags(scene, existingScene);
                                            }

                                            updatedScenes.Add(scene);
                                        }
                                        else
                                        {
                                            // An edited scene that is kept: the downloaded tags
                                            // are merged into the local scene, which is then
                                            // passed to SetScene of the incoming scene; it is
                                            // saved as updated but listed in keptScenes so its
                                            // files are not overwritten.
                                            existingScene.Id = existingScene.Id;
                                            existingScene.Tags = MergeTags(scene, existingScene);
                                            scene.SetScene(existingScene);
                                            updatedScenes.Add(scene);
                                            keptScenes.Add(scene);
                                        }
                                    }
                                    else
                                    {
                                        // Scenes with an unknown Uid are added as new.
                                        newScenes.Add(scene);
                                    }
                                }

                                // Add new tags from the coming scenes
                                var allTags = _tagRepository.GetAll().Select(t => t.Name).ToList();
                                // Example: newTags {a, b, c} with a already stored leaves {b, c},
                                // which are saved as removable, renamable and not visible; their
                                // count of 2 later selects the plural message.
                                newTags.ExceptWith(allTags); // set difference
                                _tagRepository.Save(newTags.Select(x => new Tag2(x) { CanBeRemoved = true, CanBeRenamed = true, Visible = false }), null, null);

                                // New scenes are inserted and updated ones written in one call,
                                // before their files are copied.
                                _sceneRepository.Save(newScenes, updatedScenes, null);

                                // Union removes duplicates by reference, so each saved scene gets
                                // its preview and content files written exactly once. Edited
                                // scenes kept locally keep their local files.
                                foreach (var scene in newScenes.Union(updatedScenes).Except(keptScenes))
                                {
                                    // Preview bytes are read from the archive; the content file
                                    // goes through the add method for the scene type, and the
                                    // audio comment is added only when the archive has one.
                                    _sceneRepository.AddPreview(scene, File.ReadAllBytes(importedPackage.GetScenePreviewPath(scene)), true);

                                    switch (scene.Type)
                                    {
                                        case SceneType.Animation:
                                            _sceneRepository.AddAnimation(scene, importedPackage.GetSceneFilePath(scene), true);
                                            break;

                                        case SceneType.Picture:
                                            _sceneRepository.AddPicture(scene, importedPackage.GetSceneFilePath(scene), true);
                                            break;

                                        case SceneType.Video:
                                            _sceneRepository.AddVideo(scene, importedPackage.GetSceneFilePath(scene), true);
                                            break;
                                    }

                                    var commentFilePath = importedPackage.GetAudioCommentFilePath(scene);

                                    if (commentFilePath != null)
                                    {
                                        _sceneRepository.AddAudioComment(scene, commentFilePath, true);
                                    }
                                }

                                foreach (var sceneInPackage in package.ScenesInPackage)
                                {
                                    // Each scene entry is linked to the stored package's Id, which
                                    // is the existing row on update and the just-added package
                                    // otherwise.
                                    sceneInPackage.PackageId = existingPackage.Id;
                                }

                                _packageRepository.UpdateSceneInPackage(existingPackage, package.ScenesInPackage);

                                transaction.Commit();
                                // Because SelectedPackage is assigned after Commit, the screen
                                // reloads from the committed data. The change handlers are attached
                                // again because NavigateTo returned before attaching them when the
                                // package was missing locally.
                                SelectedPackage = existingPackage;
                                SelectedPackage.PropertyChanged += packageChangeHandler;
                                // Removing before adding keeps a single subscription in the update
                                // path, where NavigateTo has already attached this handler.
                                this.PropertyChanged -= productionreadyChangedHandler;
                                this.PropertyChanged += productionreadyChangedHandler;

                                var messageText = Localizator.GetTranslationByKey("Finished_Downloading_Package_Message");

                                // Additional remarks for the new tags, only on desktop
                                if (newTags.Count == 1 && !_application.IsMobileVersion)
                                    messageText += Environment.NewLine + Environment.NewLine + string.Format(Localizator.GetTranslationByKey("New_Tag_In_Downloaded_Package"), newTags.Count);
                                // Example: two new tags on desktop append the plural tag message
                                // with the count 2; one tag appends the singular message; mobile
                                // appends neither.
                                if (newTags.Count > 1 && !_application.IsMobileVersion)
                                    messageText += Environment.NewLine + Environment.NewLine + string.Format(Localizator.GetTranslationByKey("New_Tags_In_Downloaded_Package"), newTags.Count);

                                _warningDialog.Show(
                                    Localizator.GetTranslationByKey("Finished_Downloading_Package_Title"),
                                    messageText);
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the import is logged, the progress view is
                                // closed and the error dialog navigates back; Commit is not
                                // reached.
                                _logger.LogError(ex, "Error downloading a package.");
                                completed();
                                _warningDialog.ShowTranslated("Packagee_Download_Error_Title", "Packagee_Download_Error_Message",
                                      () => { _requestNavigation("Back", null); });
                            }
                        }
                    }, (code, message) =>
                    {
                        // A failure to load the organisation's tags ends the import before the
                        // archive is opened.
                        completed();
                        _warningDialog.ShowTranslated("Packagee_Download_Error_Title", "Packagee_Download_Error_Message",
                                    () => { _requestNavigation("Back", null); });
                    });
                }, (code, message) =>
                {
                    // A failed package download shows the same error and navigates back.
                    completed();
                    _warningDialog.ShowTranslated("Packagee_Download_Error_Title", "Packagee_Download_Error_Message",
                                () => { _requestNavigation("Back", null); });
                }
                ,
                (uploaded, total) =>
                {
                    // Example: 512 of 2048 bytes gives 25, reported as "25" in the progress text;
                    // the int cast drops any fraction.
                    var percentage = ((double)uploaded / total) * 100;
                    progress.Report(string.Format(Localizator.GetTranslationByKey("Download_Package_Progress") + Environment.NewLine +
                                                            Localizator.GetTranslationByKey("Percentage_Progress_Report"),
                                                          ((int)percentage).ToString()));
                });
            });
        }

        protected void refreshLines()
        {
            // The team comes from the package repository; its non-empty lines fill the line list,
            // the first line is selected and the players are derived from those lines. Without a
            // team the line list becomes null, which the team commands read as having no team.
            var team = _packageRepository.GetTeamInPackage(SelectedPackage);

            if (team != null)
            {
                var lineupItems = _teamRepository.GetAllLinesInTeam(team).Where(x => !x.IsEmpty);
                LinesInSelectedPackage = new ObservableCollection<Line>(lineupItems);
                TeamInSelectedPackage = team;
                SelectedLineInPackage = LinesInSelectedPackage.FirstOrDefault();
                PlayersInSelectedPackage = RosterHelpers.GetPlayersFromLines(lineupItems);
            }
            else
            {
                LinesInSelectedPackage = null;
            }
        }

        private void restoreSceneFromServer(Scene sceneToRestore)
        {
            // Shown before the download starts; progress and errors are reported through the
            // warning dialog too, one call per progress report.
            _warningDialog.ShowTranslated("Downloading_Package_Title", "Connecting_To_Server_Message");

            _shopService.DownloadScene(sceneToRestore.Uid, (path) =>
            {
                // Scenes belonging to an organisation need its tag list so those tags can be
                // replaced; other scenes are imported with an empty tag list.
                if (sceneToRestore.OrganisationUid != null)
                {
                    _shopService.GetTagsInOrganisation(sceneToRestore.OrganisationUid.Value, (organisationTags) =>
                    {
                        showImportedScene(sceneToRestore, path, organisationTags);
                    },
                    (statusCode, errorMessage) =>
                    {
                        _warningDialog.ShowTranslated("Scene_In_Package_Download_Error_Title", "Scene_In_Package_Download_Error_Message");
                    });
                }
                else
                {
                    showImportedScene(sceneToRestore, path, Enumerable.Empty<string>());
                }

            }, (message) =>
            {
                _warningDialog.ShowTranslated("Scene_In_Package_Download_Error_Title", "Scene_In_Package_Download_Error_Message");
            },
            (uploaded, total) =>
            {
                var percentage = ((double)uploaded / total) * 100;
                _warningDialog.Show(Localizator.GetTranslationByKey("Scene_In_Package_Download_Progress_Title"),
                                    string.Format(Localizator.GetTranslationByKey("Scene_In_Package_Download_Progress_Text"),
                                    ((int)percentage).ToString()));

            });
        }

        protected virtual string getAboutScene(SceneInPackage scene)
        {
            // Received scenes are described from the shown object; other scenes are read again
            // from the repository by Id, so the text reflects stored data.
            if (PackageSourceType == PackageSource.Recieved)
            {
                return _sceneUtilities.AboutScene(SelectedSceneInPackage);
            }

            return _sceneUtilities.AboutScene(_sceneRepository.GetById(scene.Id));
        }

        private void showImportedScene(Scene sceneToRestore, string path, IEnumerable<string> organisationTags)
        {
            // The finished message appears before the archive is checked, so an invalid archive
            // then shows a second warning.
            _warningDialog.ShowTranslated("Finished_Downloading_Package_Title", "Finished_Downloading_Package_Message");

            var importedPackage = new HockeyArchive(path, _application.TemporaryFolderPath);

            if (!importedPackage.IsValid)
            {
                _warningDialog.ShowTranslated("Import_Package_Problem_Ttitle", "Import_Package_Problem_Message");
                return;
            }

            // The restored scene is the archive's scene with the local Id and owner, marked
            // Purchased, visible and unedited, so the hidden and edited restore cases no longer
            // apply to it.
            var scene = importedPackage.Scene;
            scene.Id = sceneToRestore.Id;
            scene.Flags = SceneFlags.Purchased;
            scene.IsHidden = false;
            scene.IsEdited = false;
            scene.OwnerId = sceneToRestore.OwnerId;

            var existingScene = _sceneRepository.GetByUid(scene.Uid);

            // Organisation scenes get the organisation's tags from the downloaded scene while
            // other local tags remain; other scenes keep the archive's tag list.
            if (scene.OrganisationUid != null)
            {
                scene.Tags = MergeTagsAndOverwritePortalTags(scene, existingScene, organisationTags);
            }

            // The row is updated before the files are written; files are copied the same way as in
            // downloadArticle.
            _sceneRepository.Update(scene);
            _sceneRepository.AddPreview(scene, File.ReadAllBytes(importedPackage.GetScenePreviewPath(scene)), true);

            switch (scene.Type)
            {
                case SceneType.Animation:
                    _sceneRepository.AddAnimation(scene, importedPackage.GetSceneFilePath(scene), true);
                    break;

                case SceneType.Picture:
                    _sceneRepository.AddPicture(scene, importedPackage.GetSceneFilePath(scene), true);
                    break;

                case SceneType.Video:
                    _sceneRepository.AddVideo(scene, importedPackage.GetSceneFilePath(scene), true);
                    break;
            }

            var commentFilePath = importedPackage.GetAudioCommentFilePath(scene);

            if (commentFilePath != null)
            {
                _sceneRepository.AddAudioComment(scene, commentFilePath, true);
            }

            // The selected Id is kept because updateSelectedPackage rebuilds the list and selects
            // the first scene; afterwards the restored scene is selected again by Id, or null if
            // it is no longer listed.
            var slectedSceneId = _selectedSceneInPackage.Id;
            updateSelectedPackage();
            SelectedSceneInPackage = ScenesInSelectedPackage.Where(x => x.Id.Equals(slectedSceneId)).FirstOrDefault();
        }

        protected void savePackage(Action saveCompleted)
        {
            // With nothing changed, the continuation runs at once and nothing is written or
            // posted.
            if (!_packageHasChanges && !_scenesInPackageHasChanges)
            {
                saveCompleted?.Invoke();
                return;
            }

            if (PackageSourceType == PackageSource.Shop)
            {
                // Shop packages are posted to the shop service first under a non-cancelable
                // progress view. On success the local article row gets the modification date, name
                // and description, local data is written and the continuation runs; on failure the
                // progress view closes and the message is shown, without the continuation.
                _progressPresenter.Show(new ProgresPresenterOptions()
                {
                    Title = Localizator.GetTranslationByKey("Saving_Package_To_Portal_Title"),
                    CanBeCanceled = false
                },
                (cancelationToken, progress, completed) =>
                {
                    // Post package update to portal
                    _shopService.UpdatePackage(SelectedPackage, _article, ScenesInSelectedPackage, (modificationDate) =>
                    {
                        // update article in local stored package data
                        var article = _articleRepository.GetByUid(SelectedPackage.Uid);
                        article.LastUpdated = modificationDate;
                        article.Name = SelectedPackage.Name;
                        article.Description = SelectedPackage.Description;

                        _articleRepository.Update(article);
                        savePackageData();
                        completed();
                        saveCompleted?.Invoke();

                    }, (errorMessage) =>
                    {
                        completed();
                        _warningDialog.Show("Error while updating package", errorMessage);
                    });
                });
            }
            else
            {
                // Created and received packages are written locally and the continuation runs
                // right away.
                savePackageData();
                saveCompleted?.Invoke();
            }
        }

        private void savePackageData()
        {
            // The two flags are written independently: package fields through Update, scene order
            // and membership through UpdateSceneInPackage. Each flag is cleared after its write,
            // so a repeated save with no new changes does nothing.
            if (_packageHasChanges)
            {
                _packageRepository.Update(SelectedPackage);
                _packageHasChanges = false;
            }

            if (_scenesInPackageHasChanges)
            {
                _packageRepository.UpdateSceneInPackage(SelectedPackage, ScenesInSelectedPackage);
                _scenesInPackageHasChanges = false;
            }
        }

        public List<string> MergeTagsAndOverwritePortalTags(Scene scene1, Scene scene2, IEnumerable<string> portalTags)
        {
            // Example: existing scene2 tags {x, p1}, portal tags {p1, p2}, incoming scene1 tags
            // {p2, y}: start with {x, p1}, remove portal tags to get {x}, add scene1's tags to get
            // {x, p2, y}. scene2 and its Tags must not be null; a null scene1 list adds nothing.
            HashSet<string> tags = new HashSet<string>();

            tags.UnionWith(scene2.Tags);
            // remove all portal tags from scene 1
            tags.ExceptWith(portalTags);
            // add tags from scene 1
            tags.UnionWith(scene1.Tags ?? new List<string>());

            // The merged tags are also written to scene1, and the caller receives a separate list
            // with the same items.
            scene1.Tags = tags.ToList();
            return tags.ToList();
        }

        /// <summary>
        /// The result is an order-insensitive union of both tag lists with no duplicates. scene2's
        /// Tags list may not be null; a null list of scene1 adds no tag.
        /// </summary>
        public List<string> MergeTags(Scene scene1, Scene scene2)
        {
            HashSet<string> tags = new HashSet<string>();
            // Example: scene2 tags {a, b} and scene1 tags {b, c} give {a, b, c}.
            tags.UnionWith(scene2.Tags);
            tags.UnionWith(scene1.Tags ?? new List<string>());
            return tags.ToList();
        }

        #endregion

        #endregion

        /// <summary>
        /// NavigateTo sets Created, Shop or Recieved for a Package, Article or RecievedFile
        /// parameter; None is the default value before that.
        /// </summary>
        public enum PackageSource
        {
            None = 0,
            Created = 1,
            Shop = 2,
            Recieved = 3,
        }
    }
}
