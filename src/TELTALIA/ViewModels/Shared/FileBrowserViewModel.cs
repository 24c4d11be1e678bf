/*
 * Drives a browsable, filterable list of scenes of three kinds (animation, picture and video) and
 * the actions on the selected one: opening, editing, duplicating, deleting, sharing, uploading,
 * unlocking and exporting to PDF. Checkbox setters and the item PropertyChanged handlers all edit
 * one shared SceneFilter, then call updateFileList, which queries the scene repository, narrows
 * purchased scenes to the checked packages and organisations, sorts, and rebuilds Scenes while
 * restoring the selection by Id. Assigning SelectedScene runs updateSelectedScene, which fills the
 * preview, file and audio paths, the description, the missing-file state and the organisation
 * labels. NavigateTo must run before any command that navigates, because it stores the navigation
 * callback, loads the lists and subscribes to repository and synchronisation events. NavigateFrom
 * saves the user settings and detaches those events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using SqliteExtensions.SimpleOrm;
using SqliteExtensions.Synchronization;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.AsyncActionProviders;
using TELTALIA.Helpers;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities;
using Microsoft.Data.Sqlite;
using UnityEngine;


namespace TELTALIA.ViewModels.Shared
{
    /// <summary>
    /// Implements the navigation lifecycle. NavigateTo adds event handlers with += and NavigateFrom
    /// removes them, so a second NavigateTo without a NavigateFrom in between would attach every
    /// handler twice.
    /// </summary>
    public class FileBrowserViewModel : BaseViewModel, INavigationAware
    {
        /// <summary>
        /// The integer value of each member is stored under the "SceneListSorting" preference, and
        /// NavigateTo accepts stored numbers from None (0) to TypeDescending (18). Reordering or
        /// inserting members changes which sorting a stored number selects. None has no case of its
        /// own in sortScenesList and sorts by name ascending.
        /// </summary>
        public enum SceneSorting
        {
            None,
            NameAscending,
            NameDescending,
            GoalieAscending,
            GoalieDescending,
            OffensiveAscending,
            OffensiveDescending,
            DefensiveAscending,
            DefensiveDescending,
            TechnicsAscending,
            TechnicsDescending,
            TacticsAscending,
            TacticsDescending,
            FunAscending,
            FunDescending,
            FitnessAscending,
            FitnessDescending,
            TypeAscending,
            TypeDescending
        }

        protected ISceneRepository _sceneRepository;

        protected LevelRepository _levelRepository;

        protected TagRepository _tagRepository;

        protected IPackageRepository _packageRepository;

        protected IArticleRepository _articleRepository;

        protected ShopService _shopService;

        protected IHCVApplication _application;

        protected ICreatorPresenter _creatorPresenter;

        protected IImagePresenter _imagePresenter;

        /// <summary>
        /// Shows the two-button dialogs used for delete confirmation and for choosing the PDF
        /// layout.
        /// </summary>
        protected IOptionDialogPresenter _dialogPresneter;

        protected IWarningDialogPresenter _warningDialog;

        protected IProgressPresenter _progressPresenter;

        protected FileUtilities _fileUtilities;

        protected Localizator _localizator;

        protected IPdfService _pdfService;
        
        protected IPdfPresenter _pdfPresenter;

        private ISceneUtilities _sceneUtilities;

        private ShareHelper _shareHelper;

        private SynchronizationService _synchronizationService;

        /// <summary>
        /// Queried directly in hasSceneUnsynchronizedChanges to look for pending AsyncAction rows.
        /// </summary>
        private readonly SqliteConnection _sqliteConnection;

        private readonly IEventLogger _eventLogger;

        /// <summary>
        /// Set by NavigateTo. Every command that changes screens invokes it without a null check,
        /// so NavigateTo must have run first.
        /// </summary>
        private Action<string, object[]> _navigateAway;

        /// <summary>
        /// Used until NavigateTo reads the saved preference; sortScenesList switches on it.
        /// </summary>
        private SceneSorting _listSorting = SceneSorting.NameAscending;

        /// <summary>
        /// The one filter object that every checkbox setter and item handler edits and that
        /// updateFileList reads. ResetData replaces it with a fresh instance.
        /// </summary>
        private SceneFilter _sceneFilter;

        /// <summary>
        /// Maintained by flagChangedEventHandler through checkIfAnyFlagIsChecked, not recomputed by
        /// its property.
        /// </summary>
        private bool _areAnyFlagsChecked;

        private bool _areAnyTagsChecked;

        private bool _areAnyLevelsChecked;

        private bool _animationChecked;

        private bool _pictureChecked;

        private bool _videoChecked;

        /// <summary>
        /// True only when the selected scene's files are missing and no pending download or content
        /// action exists for it.
        /// </summary>
        private bool _hasMissingFiles;

        private string _selectedScenePreviewPath;

        private string _selectedSceneFilePath;

        private string _selectedSceneAudioFilePath;

        private ObservableCollection<SelectableItem<Level>> _levels;

        private ObservableCollection<SelectableItem<TagWithSynonyms>> _tags;

        private ObservableCollection<SelectableItem<FlagItem>> _flagItems;

        private string _sceneDescription;

        private string _sceneTitle;

        private string _selectedSceneOtherOrganisations;

        private string _selectedSceneMainOrganisation;

        private string _searchPattern;

        private ObservableCollection<Scene> _scenes;

        private Scene _selectedScene;

        private bool _selectedSceneHasUnsynchronisedChanges;

        /// <summary>
        /// The setter keeps the Animation entry of the filter's Types in step with the checkbox
        /// before the list is re-queried. Picture and Video below follow the same pattern.
        /// </summary>
        public bool AnimationChecked
        {
            get { return _animationChecked; }
            set
            {
                _animationChecked = value;

                if (value)
                {
                    _sceneFilter.Types.Add(SceneType.Animation);
                }
                else
                {
                    _sceneFilter.Types.Remove(SceneType.Animation);
                }

                updateFileList();

                NotifyPropertyChanged("AnimationChecked");
            }
        }

        public bool PictureChecked
        {
            get { return _pictureChecked; }
            set
            {
                _pictureChecked = value;

                if (value)
                {
                    _sceneFilter.Types.Add(SceneType.Picture);
                }
                else
                {
                    _sceneFilter.Types.Remove(SceneType.Picture);
                }

                updateFileList();

                NotifyPropertyChanged("PictureChecked");
            }
        }

        public bool VideoChecked
        {
            get { return _videoChecked; }
            set
            {
                _videoChecked = value;

                if (value)
                {
                    _sceneFilter.Types.Add(SceneType.Video);
                }
                else
                {
                    _sceneFilter.Types.Remove(SceneType.Video);
                }

                updateFileList();

                NotifyPropertyChanged("VideoChecked");
            }
        }

        /// <summary>
        /// Plain stored value. Its setter does not scan the flag items; the handlers decide when it
        /// changes.
        /// </summary>
        public bool AreAnyFlagsChecked
        {
            get { return _areAnyFlagsChecked; }
            set
            {
                _areAnyFlagsChecked = value;
                NotifyPropertyChanged("AreAnyFlagsChecked");
            }
        }
        public bool AreAnyTagsChecked
        {
            get { return _areAnyTagsChecked; }
            set
            {
                _areAnyTagsChecked = value;
                NotifyPropertyChanged("AreAnyTagsChecked");
            }
        }

        public bool AreAnyLevelsChecked
        {
            get { return _areAnyLevelsChecked; }
            set
            {
                _areAnyLevelsChecked = value;
                NotifyPropertyChanged("AreAnyLevelsChecked");
            }
        }

        public bool SelectedSceneHasMissingFiles
        {
            get { return _hasMissingFiles; }
            set
            {
                _hasMissingFiles = value;
                NotifyPropertyChanged("SelectedSceneHasMissingFiles");
            }
        }

        /// <summary>
        /// Re-queries the list with the new order and stores the value as its integer text, for
        /// example FunDescending becomes "14". NavigateTo reads it back on the next visit, and
        /// NavigateFrom calls UserSettings.Save.
        /// </summary>
        public SceneSorting ListSorting
        {
            get { return _listSorting; }
            set
            {
                _listSorting = value;
                updateFileList();
                UserSettings.Preferences.AddOrUpdate("SceneListSorting", ((int)value).ToString());
                NotifyPropertyChanged("ListSorting");
            }
        }

        public string SelectedScenePreviewPath
        {
            get { return _selectedScenePreviewPath; }
            set
            {
                _selectedScenePreviewPath = value;
                NotifyPropertyChanged("SelectedScenePreviewPath");
            }
        }

        public string SelectedSceneFilePath
        {
            get { return _selectedSceneFilePath; }
            set
            {
                _selectedSceneFilePath = value;
                NotifyPropertyChanged("SelectedSceneFilePath");
            }
        }

        public string SelectedSceneAudioFilePath
        {
            get { return _selectedSceneAudioFilePath; }
            set
            {
                _selectedSceneAudioFilePath = value;
                NotifyPropertyChanged("SelectedSceneAudioFilePath");
            }
        }

        public string SceneTitle
        {
            get { return _sceneTitle; }
            set
            {
                _sceneTitle = value;
                NotifyPropertyChanged("SceneTitle");
            }
        }

        /// <summary>
        /// Filled by SetOrganisationsLabel with a comma-separated list of article or organisation
        /// names.
        /// </summary>
        public string SelectedSceneOrganisationsOrArticlesDescription
        {
            get { return _selectedSceneOtherOrganisations; }
            set
            {
                _selectedSceneOtherOrganisations = value;
                NotifyPropertyChanged("SelectedSceneOrganisationsOrArticlesDescription");
            }
        }

        public string SelectedSceneMainOrganisation
        {
            get { return _selectedSceneMainOrganisation; }
            set
            {
                _selectedSceneMainOrganisation = value;
                NotifyPropertyChanged("SelectedSceneMainOrganisation");
            }
        }

        public string SceneDescription
        {
            get { return _sceneDescription; }
            set
            {
                _sceneDescription = value;
                NotifyPropertyChanged("SceneDescription");
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old scene to the new one, so edits to
        /// the selected scene are written back through selectedScene_PropertyChanged. Assigning the
        /// same scene again unsubscribes before subscribing, so it is not subscribed twice. The
        /// detail properties are then refreshed.
        /// </summary>
        public Scene SelectedScene
        {
            get { return _selectedScene; }
            set
            {
                if (_selectedScene != null)
                {
                    _selectedScene.PropertyChanged -= selectedScene_PropertyChanged;
                }
                if (value != null)
                {
                    value.PropertyChanged += selectedScene_PropertyChanged;
                }
                _selectedScene = value;
                updateSelectedScene();
                NotifyPropertyChanged("SelectedScene");
            }
        }

        public bool SelectedSceneHasUnsynchronisedChanges
        {
            get
            {
                return _selectedSceneHasUnsynchronisedChanges;
            }
            set
            {
                _selectedSceneHasUnsynchronisedChanges = value;
                NotifyPropertyChanged("SelectedSceneHasUnsynchronisedChanges");
            }
        }

        /// <summary>
        /// updateFileList replaces the whole collection. Delete and duplicate instead edit the
        /// current collection in place.
        /// </summary>
        public ObservableCollection<Scene> Scenes
        {
            get { return _scenes; }
            private set
            {
                _scenes = value;
                NotifyPropertyChanged("Scenes");
            }
        }

        public ObservableCollection<SelectableItem<Level>> Levels
        {
            get { return _levels; }
            set
            {
                _levels = value;
                NotifyPropertyChanged("Levels");
            }
        }

        public ObservableCollection<SelectableItem<TagWithSynonyms>> Tags
        {
            get { return _tags; }
            set
            {
                _tags = value;
                NotifyPropertyChanged("Tags");
            }
        }

        public ObservableCollection<SelectableItem<FlagItem>> FlagItems
        {
            get { return _flagItems; }
            set
            {
                _flagItems = value;
                NotifyPropertyChanged("FlagItems");
            }
        }

        /// <summary>
        /// Copies the text into the shared filter so the next query applies it.
        /// </summary>
        public string SearchPattern
        {
            get { return _searchPattern; }
            set
            {
                _searchPattern = value;
                _sceneFilter.SearchPattern = value;
                updateFileList();
                NotifyPropertyChanged("SceneNameSearchPattern");
            }
        }

        public Localizator Localizator
        {
            get { return _localizator; }
            set
            {
                _localizator = value;
                NotifyPropertyChanged("PurchuasedPackages");
            }
        }

        public IUserSettings UserSettings { get; private set; }

        public ICommand EditLevelsCommand { get; private set; }

        public ICommand EditTagsCommand { get; private set; }

        public ICommand CreateNewFileCommand { get; private set; }

        public ICommand DeleteSceneCommand { get; private set; }

        public ICommand DuplicateSceneCommand { get; private set; }

        public ICommand EditSceneCommand { get; private set; }

        public ICommand OpenPreviewCommand { get; private set; }

        public ICommand RefreshAttributesCommand { get; private set; }

        public ICommand ShareSceneCommand { get; private set; }

        public ICommand UploadSceneCommand { get; private set; }

        public ICommand UnlockSceneCommand { get; private set; }
        
        public ICommand CreatePdfCommand { get; private set; }

        /// <summary>
        /// Stores the dependencies and creates the filter and empty lists. The lists stay empty
        /// until NavigateTo fills them.
        /// </summary>
        public FileBrowserViewModel(
            ISceneRepository sceneRepository,
            LevelRepository levelRepository,
            TagRepository tagRepository,
            IPackageRepository packageRepository,
            IArticleRepository articleRepository,
            ShopService shopService,
            IUserSettings userSettings,
            IHCVApplication application,
            ICreatorPresenter creatorPresenter,
            IImagePresenter imagePrsenter,
            IOptionDialogPresenter dialogPreseter,
            IWarningDialogPresenter warningDialog,
            IProgressPresenter progressPresenter,
            FileUtilities fileUtilities,
            Localizator localizator,
            ISceneUtilities sceneUtilities,
            IPdfService pdfService,
            IPdfPresenter pdfPresenter,
            ShareHelper shareHelper,
            SynchronizationService synchronizationService,
            SqliteConnection sqliteConnection,
            IEventLogger eventLogger)
        {
            _sceneRepository = sceneRepository;
            _levelRepository = levelRepository;
            _tagRepository = tagRepository;
            _packageRepository = packageRepository;
            _articleRepository = articleRepository;
            _shopService = shopService;

            UserSettings = userSettings;
            _application = application;
            _creatorPresenter = creatorPresenter;
            _imagePresenter = imagePrsenter;
            _dialogPresneter = dialogPreseter;
            _warningDialog = warningDialog;
            _progressPresenter = progressPresenter;
            _fileUtilities = fileUtilities;
            Localizator = localizator;
            _sceneUtilities = sceneUtilities;
            _pdfService = pdfService;
            _pdfPresenter = pdfPresenter;
            _shareHelper = shareHelper;
            _synchronizationService = synchronizationService;
            _sqliteConnection = sqliteConnection;
            _eventLogger = eventLogger;

            _sceneFilter = new SceneFilter();
            // Scenes hidden by execute_DeleteScene (IsHidden set to true) drop out of the filtered
            // query because of this setting.
            _sceneFilter.IncludeHidden = false;
            _scenes = new ObservableCollection<Scene>();
            _levels = new ObservableCollection<SelectableItem<Level>>();
            _tags = new ObservableCollection<SelectableItem<TagWithSynonyms>>();
            _flagItems = new ObservableCollection<SelectableItem<FlagItem>>();

            // BaseCommand is used for the three commands with no CanExecute predicate; the others
            // use RelayCommand with a predicate.
            EditLevelsCommand = new BaseCommand(execute_EditLevels);
            EditTagsCommand = new BaseCommand(execute_EditTags);
            CreateNewFileCommand = new BaseCommand(execute_CreateNewFile);
            DeleteSceneCommand = new RelayCommand(execute_DeleteScene, canExecute_DeleteScene,
                                                    this);
            DuplicateSceneCommand = new RelayCommand(
                execute_DuplicateScene, canExecute_DuplicateScene,
                this, userSettings);
            EditSceneCommand = new RelayCommand(execute_EditScene, canExecute_EditScene,
                                                  this);
            OpenPreviewCommand = new RelayCommand(execute_OpenPreview, canExecute_OpenPreview,
                                                    this);
            RefreshAttributesCommand = new BaseCommand(execute_RefreshAttributes);
            ShareSceneCommand = new RelayCommand(execute_ShareScene, canExecute_ShareScene,
                                                    this);
            UploadSceneCommand = new RelayCommand(execute_UploadScene, canExecute_UploadScene,
                                                    this, userSettings);
            UnlockSceneCommand = new RelayCommand(execute_UnlockScene, canExecute_UnlockScene,
                                                    this, userSettings);
            CreatePdfCommand = new RelayCommand(execute_CreatePdf, canExecute_CreatePdf,
                                                  this);
        }

        /// <summary>
        /// Runs each time the screen is shown. It optionally resets state, restores the saved sort
        /// order, refreshes the selected scene's details, forces all three type filters on for the
        /// mobile version, loads flags, scenes, levels and tags, and then subscribes to change
        /// events.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _navigateAway = navigateAway;

            // Resets only when the first parameter is the boolean true; see HasResetParameter.
            if (HasResetParameter(parameters))
            {
                ResetData();
            }

            // A stored value that is missing or not numeric leaves the current sorting. A number
            // outside 0 to 18, such as "25", falls back to NameAscending. Each assignment goes
            // through the setter, so it also queues a list refresh and writes the preference back.
            if (UserSettings.Preferences.TryGetValue("SceneListSorting", out var sceneListSortingValue) &&
                Int32.TryParse(sceneListSortingValue, out var listSortingNum))
            {
                if ((int)listSortingNum <= (int)SceneSorting.TypeDescending && (int)listSortingNum >= (int)SceneSorting.None)
                {
                    ListSorting = (SceneSorting)listSortingNum;
                }
                else
                {
                    ListSorting = SceneSorting.NameAscending;
                }
            }

            // A selection kept from an earlier visit gets its paths and missing-file state
            // rechecked, because files may have changed while the screen was away.
            if (SelectedScene != null)
            {
                updateSelectedScene();
            }

            // Each setter adds its type to the filter and queues a refresh, so the mobile list
            // starts with every scene type included.
            if (_application.IsMobileVersion)
            {
                AnimationChecked = true;
                VideoChecked = true;
                PictureChecked = true;
            }

            updateFlags();
            updateFileList();

            updateLevels();
            updateTags();

            // Each handler subscribed here is removed in NavigateFrom. Keep the two lists
            // identical when adding an event.
            _packageRepository.PackagesChanged += packagesChangedEventHandler;
            _packageRepository.UpdatedScenesInPackage += updatedScenesInPackageEventHandler;
            _sceneRepository.ScenesChanged += scenesChangedEventHandler;
            _sceneRepository.IdReplaced += sceneIdReplaced;
            _tagRepository.TagsChanged += updateTags;
            _synchronizationService.SynchronizationCompleted += newDataFromsync;
            _synchronizationService.AsyncActionCompleted += onAsyncActionCallback;
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
        }

        /// <summary>
        /// Saves settings, which includes the sort preference written by ListSorting, and detaches
        /// every handler NavigateTo attached, including the selected scene's PropertyChanged
        /// handler.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            UserSettings.Save();
            if (SelectedScene != null)
            {
                SelectedScene.PropertyChanged -= selectedScene_PropertyChanged;
            }

            _packageRepository.PackagesChanged -= packagesChangedEventHandler;
            _packageRepository.UpdatedScenesInPackage -= updatedScenesInPackageEventHandler;
            _sceneRepository.ScenesChanged -= scenesChangedEventHandler;
            _sceneRepository.IdReplaced -= sceneIdReplaced;
            _tagRepository.TagsChanged -= updateTags;
            _synchronizationService.SynchronizationCompleted -= newDataFromsync;
            _synchronizationService.AsyncActionCompleted -= onAsyncActionCallback;
        }

        private void execute_EditLevels(object o)
        {
            // The string is the navigation target key passed to the callback stored by NavigateTo.
            _navigateAway.Invoke("EditLevels", new object[0]);
        }

        private void execute_EditTags(object o)
        {
            _navigateAway.Invoke("EditTags", new object[0]);
        }

        private void execute_CreateNewFile(object o)
        {
            _navigateAway.Invoke("CreateNewFileView", null);
        }

        /// <summary>
        /// Asks for confirmation first; the lambda runs only on the first (Yes) button. A scene
        /// with a nonzero Uid is only marked hidden and updated, so its row stays in the
        /// repository. A scene with Uid 0 is removed from the repository outright.
        /// </summary>
        protected virtual void execute_DeleteScene(object o)
        {
            _dialogPresneter.Show(
                Localizator.GetTranslationByKey("Delete_File_Popup_Text"),
                Localizator.GetTranslationByKey("Delete_File_Question"),
                Localizator.GetTranslationByKey("Yes_Text"),
                Localizator.GetTranslationByKey("No_Text"),
                () =>
                {
                    // The index is taken before removal so the item that moves into that position
                    // can be selected next.
                    var indexOfSeletedScene = _scenes.IndexOf(_selectedScene);
                    if (SelectedScene.Uid != 0)
                    {
                        SelectedScene.IsHidden = true;
                        _sceneRepository.Update(SelectedScene);
                    }
                    else
                    {
                        _sceneRepository.Remove(_selectedScene);
                    }
                    _scenes.Remove(_selectedScene);

                    // Example: deleting index 2 of 5 leaves 4 items, 3 >= 2 holds, and the item
                    // formerly at index 3 is selected. Deleting index 4 of 5 leaves 4 items, 3 >=
                    // 4 fails, and the last item (index 3) is selected.
                    if (_scenes.Count - 1 >= indexOfSeletedScene)
                    {
                        SelectedScene = _scenes[indexOfSeletedScene];                        
                    }
                    else if (_scenes.Count > 0)
                    {
                        SelectedScene = _scenes.Last();
                    }
                });
        }

        protected virtual bool canExecute_DeleteScene(object o)
        {
            if (SelectedScene == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A user whose right is ExpiredCoach is sent to the licence screen with an explanatory
        /// message instead. Otherwise the copy is added to the repository with its preview, its
        /// main media file and any audio comment, inserted directly after the original and
        /// selected.
        /// </summary>
        private void execute_DuplicateScene(object o)
        {
            if (UserSettings.UserRight == UserRight.ExpiredCoach)
            {
                _navigateAway.Invoke("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Duplicating_Drill_Only_Available_For_Paid_Coach_Users") });
                return;
            }
            var newScene = SelectedScene.CreateCopy();

            // For a scene owned by someone else, the copy keeps that owner and the original
            // organisation. For the user's own scene, the copy loses its organisation and becomes
            // a plain MyFiles scene.
            if (SelectedScene.OwnerId != UserSettings.UserId)
            {
                newScene.OwnerId = SelectedScene.OwnerId;
                // the copy keeps its flags when the current user is a member of the scene's organisation
                if (!UserSettings.Organisations.Any(x => x.OrganisationUid == SelectedScene.OrganisationUid))
                {
                    newScene.Flags = SceneFlags.MyFiles;
                }
            }
            else
            {
                newScene.OrganisationUid = null;
                newScene.Flags = SceneFlags.MyFiles;
            }

            _sceneRepository.Add(newScene);
            _sceneRepository.AddPreview(newScene, _sceneRepository.GetPreview(SelectedScene));
            // Only one of these three branches matches, because Type has one value. Each media
            // file is passed through CopyToTmpFolder before being attached to the new scene, while
            // the preview is passed straight from GetPreview.
            if (SelectedScene.Type == SceneType.Animation)
            {
                _sceneRepository.AddAnimation(newScene,
                    _fileUtilities.CopyToTmpFolder(_sceneRepository.GetAnimationPath(SelectedScene)));
            }

            if (SelectedScene.Type == SceneType.Picture)
            {
                _sceneRepository.AddPicture(newScene,
                    _fileUtilities.CopyToTmpFolder(_sceneRepository.GetPicture(SelectedScene)));
            }

            if (SelectedScene.Type == SceneType.Video)
            {
                _sceneRepository.AddVideo(newScene,
                    _fileUtilities.CopyToTmpFolder(_sceneRepository.GetVideo(SelectedScene)));
            }

            var commentPath = _sceneRepository.GetAudioCommentPath(SelectedScene);
            if (commentPath != null)
            {
                _sceneRepository.AddAudioComment(newScene, _fileUtilities.CopyToTmpFolder(commentPath));
            }
            var index = _scenes.IndexOf(SelectedScene);
            // Inserting at index + 1 places the copy directly under the original in the current
            // ordering. The next re-query re-sorts it.
            _scenes.Insert(index + 1, newScene);
            SelectedScene = newScene;
        }

        /// <summary>
        /// Duplicating needs both the scene file and the preview on disk and a Coach application
        /// type.
        /// </summary>
        private bool canExecute_DuplicateScene(object o)
        {
            if (SelectedScene == null)
            {
                return false;
            }
            if (!File.Exists(SelectedSceneFilePath))
            {
                return false;
            }
            if (!File.Exists(SelectedScenePreviewPath))
            {
                return false;
            }
            if (UserSettings.ApplicationType != ApplicationType.Coach)
            {
                return false;
            }

            // For a purchased scene, membership in the scene's organisation is enough. Otherwise
            // the user must be its owner, with both ids positive. Example: a purchased scene with
            // OwnerId 0 whose organisation the user does not belong to returns false.
            if ((_selectedScene.Flags & SceneFlags.Purchased) == SceneFlags.Purchased)
            {
                // current user is a member of the scene's organisation
                if (UserSettings.Organisations.Any(x => x.OrganisationUid == SelectedScene.OrganisationUid))
                {
                    return true;
                }
                if (UserSettings.UserId <= 0)
                {
                    return false;
                }
                if (SelectedScene.OwnerId <= 0)
                {
                    return false;
                }
                if (SelectedScene.OwnerId != UserSettings.UserId)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expired coaches may edit only scenes carrying the MyFiles flag. The edit view receives
        /// the scene, its main content (the animation model, picture or video), its preview and
        /// false.
        /// </summary>
        private void execute_EditScene(object o)
        {
            if (UserSettings.UserRight == UserRight.ExpiredCoach && (SelectedScene.Flags & SceneFlags.MyFiles) != SceneFlags.MyFiles)
            {
                _navigateAway.Invoke("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Drill_Editing_Allowed_Only_For_Custom_Drills_For_Paid_Coach_Users") });
                return;
            }

            if (SelectedScene.Type == SceneType.Animation)
            {
                var animation = _sceneRepository.GetAnimation(SelectedScene);
                // An animation the creator cannot load produces the outdated-app warning instead
                // of opening the editor.
                if (_creatorPresenter.SupportsModel(animation))
                {
                    _navigateAway.Invoke("EditFileView", new object[] { SelectedScene, animation,
                                          _sceneRepository.GetPreview(SelectedScene), false });
                }
                else
                {
                    _warningDialog.Show(Localizator.GetTranslationByKey("App_Outdated_Title"), Localizator.GetTranslationByKey("App_Outdated_Message")); 
                }
            }
            else if (SelectedScene.Type == SceneType.Picture)
            {
                _navigateAway.Invoke("EditFileView", new object[] { SelectedScene, _sceneRepository.GetPicture(SelectedScene),
                                      _sceneRepository.GetPreview(SelectedScene), false });
            }
            else if (SelectedScene.Type == SceneType.Video)
            {
                _navigateAway.Invoke("EditFileView", new object[] { SelectedScene, _sceneRepository.GetVideo(SelectedScene),
                                      _sceneRepository.GetPreview(SelectedScene), false });
            }
        }

        /// <summary>
        /// Players cannot edit, and editing also needs both the scene file and the preview on disk.
        /// </summary>
        private bool canExecute_EditScene(object o)
        {
            if (SelectedScene == null)
            {
                return false;
            }
            if (!File.Exists(SelectedSceneFilePath))
            {
                return false;
            }
            if (!File.Exists(SelectedScenePreviewPath))
            {
                return false;
            }
            if (UserSettings.UserRight == UserRight.Player)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike edit, share and duplicate, opening needs only the main scene file; a missing
        /// preview image does not block it.
        /// </summary>
        private bool canExecute_OpenPreview(object o)
        {
            if (SelectedScene == null)
            {
                return false;
            }
            if (!File.Exists(SelectedSceneFilePath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each scene type goes to a different presenter: animations and videos to the creator
        /// presenter, pictures to the image presenter. The open event is logged with the type even
        /// when the outdated-app warning was shown instead.
        /// </summary>
        private void execute_OpenPreview(object o)
        {
            if (SelectedScene.Type == SceneType.Animation)
            {
                var animation = _sceneRepository.GetAnimation(SelectedScene);
                if (_creatorPresenter.SupportsModel(animation))
                {
                    _creatorPresenter.Show(
                        SelectedScene,
                        animation,
                        _selectedSceneAudioFilePath);
                }
                else
                {
                    _warningDialog.Show(Localizator.GetTranslationByKey("App_Outdated_Title"), Localizator.GetTranslationByKey("App_Outdated_Message")); 
                }
            }
            if (SelectedScene.Type == SceneType.Picture)
            {
                _imagePresenter.Show(_sceneRepository.GetPicture(SelectedScene));
            }
            if (SelectedScene.Type == SceneType.Video)
            {
                _creatorPresenter.ShowVideo(
                    _sceneRepository.GetAnimation2(SelectedScene),
                    _sceneRepository.GetVideo(SelectedScene),
                    _sceneRepository.GetAudioCommentPath(SelectedScene));
            }
            _eventLogger.Log("FileOpened", "Type", SelectedScene.Type.ToString());
        }

        /// <summary>
        /// Reloads levels and tags, then rebuilds the filter's level and tag entries only from the
        /// items still checked, so entries of items that were removed by the reload do not linger
        /// in the filter.
        /// </summary>
        private void execute_RefreshAttributes(object o)
        {
            updateLevels();
            updateTags();

            _sceneFilter.Levels.Clear();
            _sceneFilter.Levels.UnionWith(Levels.Where(x => x.IsChecked).Select(x => x.Item));

            _sceneFilter.TagGroups.Clear();
            // Each checked tag becomes one group holding the strings from GetSynonymsWithMainTag.
            _sceneFilter.TagGroups.AddRange(Tags.Where(x => x.IsChecked).Select(t => new HashSet<string>(t.Item.GetSynonymsWithMainTag())));

            updateFileList();
        }

        /// <summary>
        /// Sharing opens the share screen with the selected scene when ShareHelper allows it.
        /// Otherwise the user is sent to the licence screen.
        /// </summary>
        private void execute_ShareScene(object o)
        {

            if (_shareHelper.CanShare())
            {
                _navigateAway.Invoke("Share", new object[] { SelectedScene });
                return;
            }
            _navigateAway.Invoke("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Sharing_Drills_Only_Available_For_Paid_Coach_Users") });
        }

        /// <summary>
        /// Same file and application checks as duplicate. For purchased scenes, however, membership
        /// in the scene's organisation is not enough: only the owner, with positive ids, may share.
        /// </summary>
        private bool canExecute_ShareScene(object o)
        {
            if (SelectedScene == null)
            {
                return false;
            }
            if (!File.Exists(SelectedSceneFilePath))
            {
                return false;
            }
            if (!File.Exists(SelectedScenePreviewPath))
            {
                return false;
            }
            if (UserSettings.ApplicationType != ApplicationType.Coach)
            {
                return false;
            }

            if ((_selectedScene.Flags & SceneFlags.Purchased) == SceneFlags.Purchased)
            {
                if (UserSettings.UserId <= 0)
                {
                    return false;
                }
                if (SelectedScene.OwnerId <= 0)
                {
                    return false;
                }
                if (SelectedScene.OwnerId != UserSettings.UserId)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uploads only when the user belongs to the scene's organisation with a member type listed
        /// in Const.AllowEditForMemberTypes, and returns without feedback otherwise. The upload
        /// runs inside a cancellable progress dialog, and every outcome calls completed() to close
        /// it.
        /// </summary>
        private void execute_UploadScene(object o)
        {
            var organisation = UserSettings.Organisations.FirstOrDefault(x => x.OrganisationUid == SelectedScene.OrganisationUid && Const.AllowEditForMemberTypes.Contains(x.MemberType));
            if (organisation == null)
            {
                return;
            }
            var options = new ProgresPresenterOptions()
            {
                Title = Localizator.GetTranslationByKey("Uploading_Scene_Title"),
                CanBeCanceled = true
            };

            _progressPresenter.Show(options,
                                    (cancelationToken, progress, completed) =>
                                    {
                                        progress.Report(Localizator.GetTranslationByKey("Connecting_To_Server_Message"));
                                        _shopService.UploadScene(SelectedScene,
                                                                 UserSettings.UserId,
                                                                 organisation.OrganisationUid,
                                                                 cancelationToken, 
                                                                 (id) =>
                                                                 {
                                                                     // When the server returns an id different from the
                                                                     // scene's Uid, the repository replaces it.
                                                                     if (id != SelectedScene.Uid)
                                                                     {
                                                                         _sceneRepository.ReplaceId(SelectedScene, id);
                                                                     }
                                                                     // A successful upload clears the edited marker and
                                                                     // saves the scene.
                                                                     if (SelectedScene.IsEdited)
                                                                     {
                                                                         SelectedScene.IsEdited = false;
                                                                         _sceneRepository.Update(SelectedScene);
                                                                     }
                                                                     completed();
                                                                 },
                                                                 (code, message) =>
                                                                 {
                                                                     // The progress dialog is closed before the error
                                                                     // warning is shown.
                                                                     completed();
                                                                     _warningDialog.Show(
                                                                         Localizator.GetTranslationByKey("Upload_Scene_Error_Title"),
                                                                         Localizator.GetTranslationByKey("Upload_Scene_Error_Message"));
                                                                 },
                                                                 (uploaded, total) =>
                                                                 {
                                                                     // Example: 512 of 2048 units uploaded gives 25.0,
                                                                     // shown as "25" after truncation to int.
                                                                     var percentage = (double)uploaded / total * 100.0;
                                                                     progress.Report(string.Format(Localizator.GetTranslationByKey("Uploaded_Scene_Percentage"), ((int)(percentage)).ToString()));
                                                                 });
                                    });
        }

        private bool canExecute_UploadScene(object o)
        {
            // With no selection, SelectedScene?.OrganisationUid is null, no organisation matches,
            // and the command is disabled.
            if (UserSettings.Organisations.Any(x => x.OrganisationUid == SelectedScene?.OrganisationUid && Const.AllowEditForMemberTypes.Contains(x.MemberType)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces every flag with MyFiles alone, so Purchased and any other flags are dropped,
        /// and then saves the scene.
        /// </summary>
        private void execute_UnlockScene(object o)
        {
            SelectedScene.Flags = SceneFlags.MyFiles;
            _sceneRepository.Update(SelectedScene);
        }

        /// <summary>
        /// Available only to users with ContentManagement permission and only while a scene is
        /// selected.
        /// </summary>
        private bool canExecute_UnlockScene(object o)
        {
            if (UserSettings.Permission == UserPermission.ContentManagement && 
                SelectedScene != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expired coaches are redirected to the licence screen. The temporary path is obtained
        /// before the dialog, and both buttons write to that same path and then display the result:
        /// the first button produces the normal layout, the second the large-text layout.
        /// </summary>
        private void execute_CreatePdf(object o)
        {
            if (UserSettings.UserRight == UserRight.ExpiredCoach)
            {
                _navigateAway.Invoke("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_PDF_Only_Available_For_Paid_Coach_Users") });
                return;
            }
            
            string pdfFilePath = _application.GetTemporaryFilePath("pdf");

            _dialogPresneter.Show(Localizator.GetTranslationByKey("Choose_SingleDrill_PDF_Format_Ttile"),
                                  Localizator.GetTranslationByKey("Choose_SingleDrill_PDF_Format_Message"),
                                  Localizator.GetTranslationByKey("Normal_SingleDrill_PDF_Text"),
                                  Localizator.GetTranslationByKey("LargeText_SingleDrill_PDF_Text"),
                () =>
                {
                    _pdfService.SingleDrillToPdf(pdfFilePath, SelectedScene);
                    _pdfPresenter.Show(pdfFilePath, "drill");
                },
                () =>
                {
                    _pdfService.SingleDrillToPdfLargeText(pdfFilePath, SelectedScene);
                    _pdfPresenter.Show(pdfFilePath, "drill");
                });
        }

        private bool canExecute_CreatePdf(object o)
        {
            return UserSettings.UserRight != UserRight.Player;
        }

        /// <summary>
        /// Reacts only to IsChecked changes. Checking a level adds it to the filter. Unchecking
        /// removes it and rescans every level to decide whether AreAnyLevelsChecked must become
        /// false. Either way the list is re-queried.
        /// </summary>
        private void levelChangedEventHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsChecked")
            {
                var level = sender as SelectableItem<Level>;
                if (level.IsChecked)
                {
                    _sceneFilter.Levels.Add(level.Item);
                    if (!AreAnyLevelsChecked)
                    {
                        AreAnyLevelsChecked = true;
                    }
                }
                else
                {
                    _sceneFilter.Levels.Remove(level.Item);

                    if (AreAnyLevelsChecked)
                    {
                        bool someLevelwasChecked = false;
                        foreach (SelectableItem<Level> l in _levels)
                        {
                            if (l.IsChecked)
                            {
                                someLevelwasChecked = true;
                            }
                        }
                        if (!someLevelwasChecked)
                        {
                            AreAnyLevelsChecked = false;
                        }
                    }
                }
                updateFileList();
            }
        }

        /// <summary>
        /// Checking a tag adds its synonym group to the filter. Unchecking removes the first group
        /// that contains the tag's own name, then rescans the tags to update AreAnyTagsChecked.
        /// </summary>
        private void tagChangedEventHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsChecked")
            {
                var tagItem = sender as SelectableItem<TagWithSynonyms>;
                if (tagItem.IsChecked)
                {
                    _sceneFilter.TagGroups.Add(new HashSet<string>(tagItem.Item.GetSynonymsWithMainTag()));
                    if (!AreAnyTagsChecked)
                    {
                        AreAnyTagsChecked = true;
                    }
                }
                else
                {
                    var group = _sceneFilter.TagGroups.FirstOrDefault(g => g.Contains(tagItem.Item.Tag.Name));
                    _sceneFilter.TagGroups.Remove(group);
                    if (AreAnyTagsChecked)
                    {
                        bool someTagwasChecked = false;
                        foreach (SelectableItem<TagWithSynonyms> t in _tags)
                        {
                            if (t.IsChecked)
                            {
                                someTagwasChecked = true;
                            }
                        }
                        if (!someTagwasChecked)
                        {
                            AreAnyTagsChecked = false;
                        }
                    }
                }
                updateFileList();
            }
        }

        /// <summary>
        /// Only items whose Value is a SceneFlags (MyFiles, Imported) go straight into the filter's
        /// Flags. Package and organisation items work indirectly: updatePurchuasedFlag toggles the
        /// Purchased flag, and updateFileList later reads which of them are checked.
        /// </summary>
        private void flagChangedEventHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsChecked")
            {
                var flag = sender as SelectableItem<FlagItem>;
                if(flag.Item.Value is SceneFlags)
                {
                    var sceneFlag = (SceneFlags)flag.Item.Value;
                    if (flag.IsChecked)
                    {
                        _sceneFilter.Flags.Add(sceneFlag);
                    }
                    else
                    {
                        _sceneFilter.Flags.Remove(sceneFlag);
                    }
                }
                updatePurchuasedFlag();
                checkIfAnyFlagIsChecked(flag.IsChecked);

                updateFileList();
            }
        }

        /// <summary>
        /// Every property change on the selected scene is written to the repository immediately.
        /// </summary>
        private void selectedScene_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            _sceneRepository.Update(_selectedScene);
        }

        /// <summary>
        /// Package changes can change which packages appear as flag items, so the flag list is
        /// rebuilt.
        /// </summary>
        private void packagesChangedEventHandler(Package added, Package updated, Package removed)
        {
            updateFlags();
        }

        private void updatedScenesInPackageEventHandler(Package package, IEnumerable<SceneInPackage> scenes)
        {
            updateSelectedScene();
        }

        /// <summary>
        /// A change in the scene set re-queries the list and refreshes the selected scene's
        /// details.
        /// </summary>
        private void scenesChangedEventHandler()
        {
            updateFileList();
            updateSelectedScene();
        }

        /// <summary>
        /// Keeps Ids in the current list in step with the repository, so updateFileList, which
        /// reselects by Id, can still find the scene after a replacement.
        /// </summary>
        private void sceneIdReplaced(Guid oldId, Guid newId)
        {
            foreach (var scene in Scenes)
            {
                if (scene.Id == oldId)
                {
                    Debug.Log("Replaced id");
                    scene.Id = newId;
                }
            }
        }

        /// <summary>
        /// Example: { true } resets, while { false }, { "x" }, an empty array or null do not.
        /// </summary>
        public static bool HasResetParameter(object[] parameters)
        {
            return parameters != null && parameters.Length >= 1 && parameters[0] is bool && (bool)parameters[0];
        }

        /// <summary>
        /// Clears the selection first so the detail properties are emptied, then the type
        /// checkboxes and item lists. The filter is replaced last, so entries added by earlier
        /// setters do not carry over.
        /// </summary>
        private void ResetData()
        {
            SelectedScene = null;
            AnimationChecked = false;
            PictureChecked = false;
            VideoChecked = false;
            Levels.Clear();
            Tags.Clear();
            FlagItems.Clear();
            _sceneFilter = new SceneFilter();
        }

        /// <summary>
        /// Purchased is included in the filter when at least one package or organisation flag item
        /// is checked, and removed when none are.
        /// </summary>
        private void updatePurchuasedFlag()
        {
            if (FlagItems.Where(x => x.Item.Value.GetType() == typeof(MemberInOrganisation) || x.Item.Value.GetType() == typeof(Package)).Any(x => x.IsChecked))
            {
                _sceneFilter.Flags.Add(SceneFlags.Purchased);
            }
            else
            {
                _sceneFilter.Flags.Remove(SceneFlags.Purchased);
            }
        }

        /// <summary>
        /// Checking can only turn the flag on. Unchecking turns it off only after confirming that
        /// no flag item is still checked.
        /// </summary>
        private void checkIfAnyFlagIsChecked(bool itemChecked)
        {
            if (itemChecked)
            {
                if (!AreAnyFlagsChecked)
                {
                    AreAnyFlagsChecked = true;
                }
            }
            else
            {
                if (AreAnyFlagsChecked)
                {
                    if (!FlagItems.Any(x => x.IsChecked))
                    {
                        AreAnyFlagsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// The query and the rebuild are handed to MainThreadTaskScheduler.ScheduleTask together
        /// with the argument 30. Every filter or sort change, repository change and sync completion
        /// comes through here.
        /// </summary>
        private void updateFileList()
        {
            GALLANIX.MainThreadTaskScheduler.ScheduleTask(() =>
            {
                if (_sceneRepository == null)
                {
                    return;
                }
                // The selection is remembered before the rebuild and looked up again by Id. If the
                // scene no longer passes the filter, FirstOrDefault yields null and the selection
                // clears.
                var tmpScene = SelectedScene;
                var result = _sceneRepository.GetFiltered(_sceneFilter, UserSettings.UserId);
                // When Purchased is filtered, non-purchased scenes pass unchanged. A purchased
                // scene is kept only if it belongs to a checked package, or is owned by the user
                // while MyFiles is checked, or belongs to a checked organisation. Example: with
                // only organisation 7 checked, a purchased scene of organisation 7 stays and one
                // of organisation 9 is dropped.
                if (_sceneFilter.Flags.Contains(SceneFlags.Purchased))
                {
                    IEnumerable<Guid> packageIds = FlagItems.Where(x => x.Item.Value.GetType() == typeof(Package) && x.IsChecked).Select(x => (x.Item.Value as Package).Id);
                    HashSet<int> selectedOrganisationIds = new HashSet<int>(FlagItems.Where(x => x.Item.Value.GetType() == typeof(MemberInOrganisation) && x.IsChecked).Select(x => (x.Item.Value as MemberInOrganisation).OrganisationUid));
                   
                    // Materialised into a list once so the Where lambda below does not query the
                    // repository again for each scene.
                    List<Guid> scenesIds = _packageRepository.GetAllScenesInPackagesByUids(packageIds).Select(x => x.Id).ToList();

                    result = result.Where(x =>
                    {
                        if ((x.Flags & SceneFlags.Purchased) != SceneFlags.Purchased)
                        {
                            return true;
                        }
                        if (scenesIds.Contains(x.Id))
                        {
                            return true;
                        }
                        if (_sceneFilter.Flags.Contains(SceneFlags.MyFiles) && x.OwnerId == UserSettings.UserId)
                        {
                            return true;
                        }
                        if (x.OrganisationUid != null)
                        {
                            if (selectedOrganisationIds.Contains(x.OrganisationUid.Value))
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                // The sorted sequence is enumerated when the new ObservableCollection is built.
                result = sortScenesList(result);

                Scenes = new ObservableCollection<Scene>(result);
                if (tmpScene != null)
                {
                    SelectedScene = Scenes.FirstOrDefault(x => x.Id == tmpScene.Id);
                }
            }, 30);
        }

        /// <summary>
        /// Builds the flag choices in a fixed order: MyFiles (Id 1), Imported (Id 4), packages,
        /// then the user's organisations. The merge matches items by Id and by the runtime type of
        /// Value, so a package and an organisation with the same numeric Id stay separate items and
        /// keep their own checked state.
        /// </summary>
        private void updateFlags()
        {
            var flags = new List<FlagItem>();
            flags.Add(new FlagItem()
            {
                Id = 1,
                Name = Localizator.GetTranslationByKey("MyFiles_SceneFlags_Enum"),
                Value = SceneFlags.MyFiles
            });
            flags.Add(new FlagItem()
            {
                Id = 4,
                Name = Localizator.GetTranslationByKey("Imported_SceneFlags_Enum"),
                Value = SceneFlags.Imported
            });
            // Only packages whose Id appears among the articles of the drill-store organisation or
            // organisation 0 are offered as flags.
            var packageInDrillStoreId = _articleRepository.GetAllInOrganisations(new List<int> { Const.DrillStoreOrganisationUid, 0 }).Select(x => x.Id).ToList();
            flags.AddRange(_packageRepository.GetAll()
                .Where(x => packageInDrillStoreId.Contains(x.Id))
                .Select(x =>
            {
                return new FlagItem()
                {
                    Id = x.Uid,
                    Name = x.Name,
                    Value = x
                };
            }));

            flags.AddRange(UserSettings.Organisations.Select(x => new FlagItem()
            {
                Id = x.OrganisationUid,
                Name = x.OrganisationName,
                Value = x
            }));

            FlagItems.MergeWithData(flags, (item1, item2) => item1.Id == item2.Id && item1.Value.GetType() == item2.Value.GetType(), flagChangedEventHandler);
        }

        /// <summary>
        /// Merges the repository levels into the existing items by Id, then sets each display name
        /// from the localizer. The flag is only cleared here when nothing is checked; setting it to
        /// true is left to levelChangedEventHandler.
        /// </summary>
        private void updateLevels()
        {
            Levels.MergeWithData(
                _levelRepository.GetAll(),
                (item1, item2) => item1.Id == item2.Id, levelChangedEventHandler);

            foreach (var l in Levels)
            {
                l.DisplayName = _localizator.GetTranslation(l.Item.Name);
            }

            if (!_levels.Any(x => x.IsChecked))
            {
                AreAnyLevelsChecked = false;
            }
        }

        /// <summary>
        /// Merges by tag name ignoring case, localizes each display name, then assigns a new
        /// collection sorted by display name through the Tags setter, so bindings receive a change
        /// notification.
        /// </summary>
        private void updateTags()
        {
            Tags.MergeWithData(_tagRepository.GetAllTagsWithSynonyms(),
                               (item1, item2) => item1.Tag.Name.Equals(item2.Tag.Name, StringComparison.OrdinalIgnoreCase), 
                               tagChangedEventHandler);

            foreach (var t in Tags)
            {
                t.DisplayName = _localizator.GetTranslation(t.Item.Tag.Name);
            }

            Tags = Tags.OrderBy(x => x.DisplayName).ToObservableCollection();

            if (!_tags.Any(x => x.IsChecked))
            {
                AreAnyTagsChecked = false;
            }
        }
        
        private void newDataFromsync(SynchronizationResults changesSource)
        {
            updateFileList();
        }

        /// <summary>
        /// LINQ OrderBy and OrderByDescending are stable, so scenes with equal keys keep the order
        /// the repository returned. None and any value without a case sort by name ascending.
        /// </summary>
        private IEnumerable<Scene> sortScenesList(IEnumerable<Scene> scenes)
        {
            switch (_listSorting)
            {
                case SceneSorting.NameDescending:
                    return scenes.OrderByDescending(x => x.Name);
                case SceneSorting.NameAscending:
                    return scenes.OrderBy(x => x.Name);
                case SceneSorting.GoalieDescending:
                    return scenes.OrderByDescending(x => x.Players.Goalie);
                case SceneSorting.GoalieAscending:
                    return scenes.OrderBy(x => x.Players.Goalie);
                case SceneSorting.DefensiveDescending:
                    return scenes.OrderByDescending(x => x.Players.Defense);
                case SceneSorting.DefensiveAscending:
                    return scenes.OrderBy(x => x.Players.Defense);
                case SceneSorting.OffensiveDescending:
                    return scenes.OrderByDescending(x => x.Players.Offense);
                case SceneSorting.OffensiveAscending:
                    return scenes.OrderBy(x => x.Players.Offense);
                case SceneSorting.FitnessDescending:
                    return scenes.OrderByDescending(x => x.Fitness);
                case SceneSorting.FitnessAscending:
                    return scenes.OrderBy(x => x.Fitness);
                case SceneSorting.TechnicsDescending:
                    return scenes.OrderByDescending(x => x.Technics);
                case SceneSorting.TechnicsAscending:
                    return scenes.OrderBy(x => x.Technics);
                case SceneSorting.TacticsDescending:
                    return scenes.OrderByDescending(x => x.Tactics);
                case SceneSorting.TacticsAscending:
                    return scenes.OrderBy(x => x.Tactics);
                case SceneSorting.FunDescending:
                    return scenes.OrderByDescending(x => x.Fun);
                case SceneSorting.FunAscending:
                    return scenes.OrderBy(x => x.Fun);
                case SceneSorting.TypeDescending:
                    return scenes.OrderByDescending(x => x.Type);
                case SceneSorting.TypeAscending:
                    return scenes.OrderBy(x => x.Type);
                default:
                    return scenes.OrderBy(x => x.Name);
            }
        }

        /// <summary>
        /// With no selection, the detail fields and both missing-file states are cleared. Otherwise
        /// paths, description and labels are reloaded, and the missing-file state is recomputed
        /// from the disk and the pending-action table.
        /// </summary>
        private void updateSelectedScene()
        {
            if (SelectedScene == null)
            {
                SceneDescription = "";
                SelectedScenePreviewPath = null;
                SelectedSceneAudioFilePath = null;
                SelectedSceneOrganisationsOrArticlesDescription = null;
                SelectedSceneHasMissingFiles = false;
                SelectedSceneHasUnsynchronisedChanges = false;
                return;
            }
            SelectedScenePreviewPath = _sceneRepository.GetPreviewPath(SelectedScene);
            SelectedSceneFilePath = _sceneRepository.GetFilePath(SelectedScene);
            SelectedSceneAudioFilePath = _sceneRepository.GetAudioCommentPath(SelectedScene);
            SceneDescription = _sceneUtilities.AboutScene(SelectedScene);

            // Missing files with a pending action set only the unsynchronised state; missing files
            // with no pending action set only the missing state; when both files exist, both are
            // false.
            var filseAreMissing = !File.Exists(SelectedScenePreviewPath) || !File.Exists(SelectedSceneFilePath);
            var thereAreUnsychronizedChanges = hasSceneUnsynchronizedChanges(SelectedScene);
            SelectedSceneHasMissingFiles = filseAreMissing && !thereAreUnsychronizedChanges;
            SelectedSceneHasUnsynchronisedChanges = filseAreMissing && thereAreUnsychronizedChanges;
            SetOrganisationsLabel();
        }

        /// <summary>
        /// Counts AsyncAction rows whose ActionType equals the parameter type's full name and whose
        /// Data text contains the scene key. A scene with a nonzero Uid is matched by Uid against
        /// download actions, while a scene with Uid 0 is matched by its Guid Id against content
        /// actions.
        /// </summary>
        private bool hasSceneUnsynchronizedChanges(Scene scene)
        {
            if (scene.Uid != 0)
            {
                return _sqliteConnection.QuerySingle<int>("SELECT COUNT(*) FROM AsyncAction WHERE ActionType = @actionType AND Data LIKE @dataPattern",
                    new { actionType = typeof(SceneFileDownloadParameter).FullName, dataPattern = $"%{scene.Uid}%" }) != 0;
            }
            else
            {
                return _sqliteConnection.QuerySingle<int>("SELECT COUNT(*) FROM AsyncAction WHERE ActionType = @actionType AND Data LIKE @dataPattern",
                    new { actionType = typeof(FileContenActionParameter).FullName, dataPattern = $"%{scene.Id}%" }) != 0;
            }
        }

        /// <summary>
        /// Recomputes the selected scene's state only while it shows missing or unsynchronised
        /// files, so other completed actions cost no file or database checks.
        /// </summary>
        private void onAsyncActionCallback(object asyncActionData)
        {
            if (!SelectedSceneHasMissingFiles && !SelectedSceneHasUnsynchronisedChanges)
            {
                return;
            }

            updateSelectedScene();
        }

        /// <summary>
        /// Fills the organisation labels for the selected scene. A drill-store scene or a scene
        /// with no organisation lists the names of the articles containing it. When the user may
        /// edit in the scene's organisation, that organisation becomes the main label and the other
        /// organisations of those articles that the user belongs to are listed. Otherwise the
        /// user's organisations that have an article containing the scene are listed.
        /// </summary>
        private void SetOrganisationsLabel()
        {
            var articles = _articleRepository.GetArticlesContainingScene(SelectedScene);
            SelectedSceneMainOrganisation = null;
            if (SelectedScene.OrganisationUid == Const.DrillStoreOrganisationUid || SelectedScene.OrganisationUid == null)
            {
                SelectedSceneOrganisationsOrArticlesDescription = string.Join(", ", articles.Select(x => x.Name));
                return;
            }
            if (UserSettings.Organisations.Any(x => x.OrganisationUid == SelectedScene.OrganisationUid && Const.AllowEditForMemberTypes.Contains(x.MemberType)) && SelectedScene.OrganisationUid != null)
            {
                // Article organisations equal to the scene's own organisation are excluded, so the
                // main organisation does not appear twice.
                var organisationsIds = articles.Where(x => x.OrganisationUid != SelectedScene.OrganisationUid).Select(x => x.OrganisationUid);
                var mainOrganisation = UserSettings.Organisations.FirstOrDefault(x => x.OrganisationUid == SelectedScene.OrganisationUid);
                var mergedOrganisations = UserSettings.Organisations.Where(x => organisationsIds.Contains(x.OrganisationUid));
                if (mainOrganisation != null)
                {
                    SelectedSceneMainOrganisation = mainOrganisation.OrganisationName;
                    SelectedSceneOrganisationsOrArticlesDescription = string.Join(", ", mergedOrganisations.Select(x => x.OrganisationName));
                    return;
                }
                SelectedSceneOrganisationsOrArticlesDescription = string.Join(", ", mergedOrganisations.Select(x => x.OrganisationName));
                return;
            }
            if (SelectedScene.OrganisationUid != null)
            {
                HashSet<int> organisationIds = new HashSet<int>(articles.Select(x => x.OrganisationUid));
                SelectedSceneOrganisationsOrArticlesDescription = string.Join(", ", UserSettings.Organisations.Where(x => organisationIds.Contains(x.OrganisationUid)).Select(x => x.OrganisationName));
                return;
            }
        }
    }
}
