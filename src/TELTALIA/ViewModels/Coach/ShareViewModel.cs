/*
 * Drives the screen that shares a Scene or Package with chosen recipients. NavigateTo stores the
 * item, resets the form and loads every team with its players, and every player, as checkable
 * entries. Sending is a chain of callbacks: reserve server space, archive the item in the
 * temporary folder, upload it to the reserved id, then send the message to the addresses taken
 * from the current selection. WaitingResponse stays true until the final success callback or any
 * stage's error callback, and each error callback maps code 503 to the no-internet text and other
 * codes to the server-error text.
 */
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.UI;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace TELTALIA.ViewModels.Coach
{
    public class ShareViewModel : BaseViewModel, INavigationAware
    {
        private ISceneRepository _sceneRepository;
        private IPackageRepository _packageRepository;
        private ITeamRepository _teamRepository;
        private IPlayerRepository _playerRepository;
        private IPackageInCalendarRepository _packageInCalendarRepository;
        private IShareService _shareService;
        private IUserSettings _userSettings;
        private IHCVApplication _application;
        private ShareHelper _shareHelper;
        private readonly IEventLogger _eventLogger;

        /// <summary>
        /// Holds the Scene or Package passed to NavigateTo; createArchive and the send callbacks
        /// branch on its runtime type.
        /// </summary>
        private object _attachment;
        /// <summary>
        /// Decides which source getAllEmails reads and which rule isSelectionValid applies;
        /// NavigateTo resets it to None, which is never valid.
        /// </summary>
        private TypeSelection _currentSelection;
        private ObservableCollection<SelectableItem<Player>> _players;
        private ObservableCollection<SelectableItem<Team>> _teams;
        /// <summary>
        /// Filled from the send result with the addresses the service reports as sent and as
        /// failed; both are reset to empty arrays on navigation.
        /// </summary>
        private string[] _sentToAdress;
        private string[] _failedSendingToAdress;

        private string _email;
        private string _message;
        private string _progressMessage;
        private string _errorMessage;
        private bool _waitingResponse;

        public object Attachment
        {
            get { return _attachment; }
            set { _attachment = value; NotifyPropertyChanged("Attachment"); }
        }

        public TypeSelection CurrentSelection
        {
            get { return _currentSelection; }
            set { _currentSelection = value; NotifyPropertyChanged("CurrentSelection"); }
        }

        public ObservableCollection<SelectableItem<Player>> Players
        {
            get { return _players; }
            set { _players = value; NotifyPropertyChanged("Players"); }
        }

        public ObservableCollection<SelectableItem<Team>> Teams
        {
            get { return _teams; }
            set { _teams = value; NotifyPropertyChanged("Teams"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyPropertyChanged("Message"); }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; NotifyPropertyChanged("Email"); }
        }

        /// <summary>
        /// Computed on every read from CurrentSelection, the checked flags and Email; no setter in
        /// this class raises a change notification under this name.
        /// </summary>
        public bool IsSelectionValid
        {
            get { return isSelectionValid(); }
        }

        public string[] SentToAdress
        {
            get { return _sentToAdress; }
            set { _sentToAdress = value; NotifyPropertyChanged("SentToAdress"); }
        }

        public string[] FailedSendingToAdress
        {
            get { return _failedSendingToAdress; }
            set { _failedSendingToAdress = value; NotifyPropertyChanged("FailedSendingToAdress"); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // Set only by the send error callbacks, and cleared to an empty string by NavigateTo.
            private set { _errorMessage = value; NotifyPropertyChanged("ErrorMessage"); }
        }

        public string ProgressMessage
        {
            get { return _progressMessage; }
            set {
                _progressMessage = value;
                NotifyPropertyChanged("ProgressMessage");
            }
        }

        public bool WaitingResponse
        {
            get { return _waitingResponse; }
            private set { _waitingResponse = value; NotifyPropertyChanged("WaitingResponse"); }
        }

        public Localizator Localizator { get; private set; }

        public ICommand SendCommand { get; private set; }

        public ShareViewModel(
            ISceneRepository sceneRepository,
            IPackageRepository packageRepository,
            ITeamRepository teamRepository,
            IPlayerRepository playerRepository,
            IPackageInCalendarRepository packageInCalendarRepository,
            IShareService shareService,
            IHCVApplication application,
            IUserSettings userSettings,
            Localizator localizator,
            ShareHelper shareHelper,
            IEventLogger eventLogger)
        {
            _sceneRepository = sceneRepository;
            _packageRepository = packageRepository;
            _teamRepository = teamRepository;
            _playerRepository = playerRepository;
            _packageInCalendarRepository = packageInCalendarRepository;
            _shareService = shareService;
            _userSettings = userSettings;
            _application = application;
            Localizator = localizator;
            _shareHelper = shareHelper;
            _eventLogger = eventLogger;
            // BaseCommand is built with only the execute delegate, so this code adds no
            // can-execute condition to sending.
            SendCommand = new BaseCommand(execute_Send);
            // Created once; NavigateTo clears and refills these same instances rather than
            // replacing them.
            _teams = new ObservableCollection<SelectableItem<Team>>();
            _players = new ObservableCollection<SelectableItem<Player>>();
        }

        public void NavigateFrom(Action navigationEnded)
        {
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
        }

        /// <summary>
        /// parameters[0] must be a Scene or Package. A null first parameter fails both type tests
        /// and throws ArgumentException, and an empty parameters array throws before that check.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            if (!(parameters[0] is Scene) && (!(parameters[0] is Package)))
            {
                throw new ArgumentException("The first parameter must be of type Scene or Package");
            }
            Attachment = parameters[0];
            // Resets the texts, the error, the result arrays and the selection, so nothing from a
            // previous share remains.
            Email = "";
            Message = "";
            Teams.Clear();
            Players.Clear();
            ErrorMessage = "";
            FailedSendingToAdress = new string[0];
            SentToAdress = new string[0];
            CurrentSelection = TypeSelection.None;
            foreach (var item in _teamRepository.GetAll())
            {
                // Each team's Players list is loaded here so that getAllEmails can expand a
                // checked team into its players' addresses without further repository calls.
                item.Players = new List<Player>(_teamRepository.GetAllPlayersInTeam(item));
                Teams.Add(new SelectableItem<Team>(item));
            }
            foreach (var item in _playerRepository.GetAll())
            {
                Players.Add(new SelectableItem<Player>(item));
            }
        }

        private void execute_Send(object o)
        {
            WaitingResponse = true;
            // ProgressMessage steps through the connecting, preparing and uploading texts; it is
            // not changed when the message is sent or when an error occurs.
            ProgressMessage = Localizator.GetTranslationByKey("Connecting_To_Server_Message");
            _shareService.ReserveSpace(
                (fileId) =>
                {
                    // fileId comes from the reservation and is reused for the upload and for
                    // SendMessage.
                    ProgressMessage = Localizator.GetTranslationByKey("Preparing_Shared_File_For_Upload_Message");
                    // The archive build and upload are handed to
                    // MainThreadTaskScheduler.ScheduleTask with the argument 100, instead of
                    // running inside the reservation callback.
                    MainThreadTaskScheduler.ScheduleTask(() => 
                    {
                        // createArchive writes the archive under the temporary folder and returns
                        // its path, which is opened for reading and passed to the upload.
                        var path = createArchive();
                        var fileStream = File.OpenRead(path);
                        ProgressMessage = Localizator.GetTranslationByKey("Uploading_Shared_File_Message");
                        _shareService.UploadFileToReservedSpace(fileId, fileStream, () =>
                        {
                            var title = "";
                            // Package is the default: a Package attachment keeps it, and so does a
                            // Scene whose Type is not Animation, Picture or Video.
                            RecievedFileType fileType = RecievedFileType.Package;
                            if (Attachment is Package)
                            {
                                title = (Attachment as Package).Name;
                                fileType = RecievedFileType.Package;
                            }
                            if (Attachment is Scene)
                            {
                                var scene = (Attachment as Scene);
                                title = scene.Name;
                                if (scene.Type == SceneType.Animation)
                                {
                                    fileType = RecievedFileType.Animation;
                                }
                                if (scene.Type == SceneType.Picture)
                                {
                                    fileType = RecievedFileType.Picture;
                                }
                                if (scene.Type == SceneType.Video)
                                {
                                    fileType = RecievedFileType.Video;
                                }
                            }
                            // Recipients are collected here, after the upload, from whatever
                            // selection and checkboxes are current when the upload finishes.
                            _shareService.SendMessage(
                                Message,
                                getAllEmails(),
                                _userSettings.UserId,
                                _userSettings.Email,
                                title,
                                fileType,
                                fileId,
                                (sentTo, failed) =>
                                {
                                    // On success the share is tracked and logged; SharedToCount
                                    // adds both arrays, so 3 sent and 1 failed log "4".
                                    _shareHelper.TrackFileShared();
                                    SentToAdress = sentTo;
                                    FailedSendingToAdress = failed;
                                    WaitingResponse = false;
                                    _eventLogger.Log("FileShared", new Dictionary<string, string>
                                    {
                                        { "SharedToCount", (sentTo.Length + failed.Length).ToString() },
                                        {"Type", Attachment is Scene ? "Scene" : "Package" }
                                    });
                                },
                                (code, message) =>
                                {
                                    WaitingResponse = false;
                                    if (code == 503)
                                    {
                                        ErrorMessage = Localizator.GetTranslationByKey("No_Internet_Connection_Message");
                                    }
                                    else
                                    {
                                        ErrorMessage = Localizator.GetTranslationByKey("Server_Error_Message");
                                    }
                                }
                            );
                        },
                        (code, message) =>
                        {
                            WaitingResponse = false;
                            if (code == 503)
                            {
                                ErrorMessage = Localizator.GetTranslationByKey("No_Internet_Connection_Message");
                            }
                            else
                            {
                                ErrorMessage = Localizator.GetTranslationByKey("Server_Error_Message");
                            }
                        },
                        null);
                    }, 100);
                },
                (code, message) =>
                {
                    WaitingResponse = false;
                    if (code == 503)
                    {
                        ErrorMessage = Localizator.GetTranslationByKey("No_Internet_Connection_Message");
                    }
                    else
                    {
                        ErrorMessage = Localizator.GetTranslationByKey("Server_Error_Message");
                    }
                });
        }

        /// <summary>
        /// Player and Team need at least one checked entry, Other needs a non-empty Email, and None
        /// or any other value is invalid. The format of Email is not checked.
        /// </summary>
        private bool isSelectionValid()
        {
            if (CurrentSelection == TypeSelection.Player)
            {
                bool atLeastOneIsChecked = false;
                foreach (var item in Players)
                {
                    if (item.IsChecked) atLeastOneIsChecked = true;
                }
                if (atLeastOneIsChecked)
                {
                    return true;
                }
                return false;
            }
            else if (CurrentSelection == TypeSelection.Team)
            {
                bool atLeastOneIsChecked = false;
                foreach (var item in Teams)
                {
                    if (item.IsChecked) atLeastOneIsChecked = true;
                }
                if (atLeastOneIsChecked)
                {
                    return true;
                }
                return false;
            }
            else if (CurrentSelection == TypeSelection.Other)
            {
                if (string.IsNullOrEmpty(Email))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Other yields the single typed Email and None yields an empty array. Team expands each
        /// checked team into all its players' emails without removing duplicates, so a player in
        /// both checked teams A and B is listed twice.
        /// </summary>
        private string[] getAllEmails()
        {
            List<string> emails = new List<string>();
            if (_currentSelection == TypeSelection.Other)
            {
                emails.Add(Email);
            }
            else if (_currentSelection == TypeSelection.Player)
            {
                foreach (var item in Players)
                {
                    if (item.IsChecked)
                    {
                        emails.Add(item.Item.Email);
                    }
                }
            }
            else if (_currentSelection == TypeSelection.Team)
            {
                foreach (var team in Teams)
                {
                    if (team.IsChecked)
                    {
                        foreach (var player in team.Item.Players)
                        {
                            emails.Add(player.Email);
                        }
                    }
                }
            }
            return emails.ToArray();
        }

        /// <summary>
        /// Builds the archive at the temporary folder path plus a random file name with no
        /// extension. The Scene and Package branches are independent type tests, and NavigateTo
        /// ensures one of them matches.
        /// </summary>
        private string createArchive()
        {
            var outPath = _application.TemporaryFolderPath + "/" + Path.GetRandomFileName();
            if (Attachment is Scene)
            {
                var scene = Attachment as Scene;
                var archive = new HockeyArchive();
                // The archive gets a clone with Id set to Guid.Empty and Uid 0, and the original
                // scene's files are attached to that clone; the attached Scene keeps its own
                // identifiers.
                var result = scene.Clone();
                result.Id = Guid.Empty;
                result.Uid = 0;
                archive.Scene = result;
                archive.SetSceneFilePath(result, _sceneRepository.GetFilePath(scene));
                archive.SetScenePreviewPath(result, _sceneRepository.GetPreviewPath(scene));
                
                // The audio comment is optional and is attached only when the repository returns a
                // path.
                var audioComment = _sceneRepository.GetAudioCommentPath(scene);
                if (audioComment != null)
                    archive.SetAudioCommentPath(result, audioComment);
                archive.Compress(outPath);
            }
            if (Attachment is Package)
            {
                var package = Attachment as Package;
                var archive = new HockeyArchive();
                // This branch fills ScenesInPackage, Team, the team's Players and Lineup on the
                // attached Package object itself, so these values stay on Attachment after
                // sending.
                var scenesInPackage = _packageRepository.GetAllScenesInPackage(package);
                package.ScenesInPackage = scenesInPackage.ToList();
                var team = _packageRepository.GetTeamInPackage(package);
                if (team != null)
                {
                    package.Team = team;
                    package.Team.Players = new List<Player>(_teamRepository.GetAllPlayersInTeam(team));
                    if (package.Team.Players == null)
                    {
                        package.Team.Players = new List<Player>();
                    }
                    package.Team.Lineup = _teamRepository.GetAllLinesInTeam(package.Team).ToList();
                }
                archive.Package = package;
                // The calendar entry is looked up by the package's Id; without one, archive.Date
                // is left unset.
                var packageInCalendar = _packageInCalendarRepository.GetById(package.Id);
                if (packageInCalendar != null) archive.Date = packageInCalendar.Date;
            
                // Every scene in the package gets its file, preview and optional audio comment
                // attached under its own entry, without the id clearing done for a single scene.
                foreach (var scene in package.ScenesInPackage)
                {                        
                    archive.SetSceneFilePath(scene, _sceneRepository.GetFilePath(scene));
                    archive.SetScenePreviewPath(scene, _sceneRepository.GetPreviewPath(scene));
                    var audioComment = _sceneRepository.GetAudioCommentPath(scene);
                    if (audioComment != null)
                        archive.SetAudioCommentPath(scene, audioComment);
                }
                archive.Compress(outPath);
            }
            return outPath;
        }

        /// <summary>
        /// None means nothing is chosen yet; Team, Player and Other pick checked teams, checked
        /// players or the typed Email as recipients.
        /// </summary>
        public enum TypeSelection
        {
            None,
            Team,
            Player,
            Other
        }
    }
}
