/*
 * Backs a coach's roster screen. It loads teams from the team repository and fills Players with
 * either one selected team's players or every player, re-sorting that list by the chosen
 * PlayerSorting. NavigateTo must run first: it stores the navigation callback, reloads teams and
 * subscribes to player-change and synchronization events, which NavigateFrom unsubscribes.
 * Commands create, delete and edit teams, open the player editor and lineups, and send invitations
 * through the utility service. After loading, and on each player insert or update, player emails
 * are looked up through the utility service, and each player's invite status and application type
 * are corrected and saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using TELTALIA.Logging;
using SqliteExtensions.Synchronization;

namespace TELTALIA.ViewModels.Coach
{
    public class RosterViewModel : BaseViewModel
    {
        /// <summary>
        /// None leaves Players in repository order; every other value names one Player property and
        /// a direction, which updateSorting applies.
        /// </summary>
        public enum PlayerSorting
        {
            None = 0,
            NameAscending = 1,
            NameDescending = 2,
            NumberAscending = 3,
            NumberDescending = 4,
            PositionAscending = 5,
            PositionDescending = 6,
            StickSideAscending = 7,
            StickSideDescending = 8,
            MailAscending = 9,
            MailDescending = 10,
            PhoneAscending = 11,
            PhoneDescending = 12
        }

        private IOptionDialogPresenter _dialogPresenter;
        private ITextInputDialogPresenter _textInputDialog;
        private IWarningDialogPresenter _warningDialog;
        private readonly Configuration _configuration;
        private readonly IEventLogger _eventLogger;
        private readonly SynchronizationService _synchronizationService;

        private ITeamRepository _teamRepository;
        private IPlayerRepository _playerRepository;
        private ILineRepository _lineRepository;
        private UtilityService _utilityService;
        private IUserSettings _userSettings;
        
        /// <summary>
        /// Starts as an empty collection so updatePlayerList can call Clear on it before any team
        /// has been loaded.
        /// </summary>
        private ObservableCollection<Player> _players = new ObservableCollection<Player>();
        private ObservableCollection<Team> _teams;
        private Team _selectedTeam = null;
        private Player _editedPlayer;
        /// <summary>
        /// The DisplayAllPlayers and SelectedTeam setters keep this flag and a non-null
        /// _selectedTeam from being active together.
        /// </summary>
        private bool _displayAllPlayers = false;

        private ICommand _createNewPlayerCommand;
        private ICommand _createNewTeamCommand;
        private ICommand _deleteSelectedTeamCommand;
        private ICommand _editSelectedTeamCommand;
        private ICommand _goToLinupsCommand;
        private ICommand _refreshTeamsCommand;
        private ICommand _sendInvitationCommand;
        private ICommand _showAllPlayers;

        private PlayerSorting _listSorting = PlayerSorting.None;
        /// <summary>
        /// Null until NavigateTo assigns it, so setting a non-null EditedPlayer or running a
        /// navigating command before NavigateTo invokes a null delegate and throws
        /// NullReferenceException.
        /// </summary>
        private Action<string, object[]> _navigateAway;

        public ObservableCollection<Player> Players
        {
            get { return _players; }
            set
            {
                _players = value;
                NotifyPropertyChanged("Players");
            }
        }

        public ObservableCollection<Team> Teams
        {
            get { return _teams; }
            set
            {
                _teams = value;
                NotifyPropertyChanged("Teams");
            }
        }

        /// <summary>
        /// Setting true clears SelectedTeam and reloads all players; setting false only stores the
        /// flag and leaves Players unchanged. The setters do not loop, because each passes the
        /// other only the value that skips its own block.
        /// </summary>
        public bool DisplayAllPlayers
        {
            get { return _displayAllPlayers; }
            set
            {
                _displayAllPlayers = value;

                if (value)
                {
                    SelectedTeam = null;
                    updatePlayerList();
                }

                NotifyPropertyChanged("DisplayAllPlayers");
            }
        }

        /// <summary>
        /// A non-null team turns the all-players view off and loads that team's players; null is
        /// only stored, so Players keeps its contents until the next updatePlayerList.
        /// </summary>
        public Team SelectedTeam
        {
            get { return _selectedTeam; }
            set
            {
                _selectedTeam = value;
                if (value != null)
                {
                    DisplayAllPlayers = false;
                    updatePlayerList();
                }

                NotifyPropertyChanged("SelectedTeam");
            }
        }

        /// <summary>
        /// Assigning a non-null player opens the EditPlayer view with it; assigning null only
        /// raises the notification.
        /// </summary>
        public Player EditedPlayer
        {
            get { return _editedPlayer; }
            set
            {
                _editedPlayer = value;

                if (_editedPlayer != null)
                {
                    _navigateAway.Invoke("EditPlayer", new object[] { EditedPlayer });
                }

                NotifyPropertyChanged("EditedPlayer");
            }
        }

        /// <summary>
        /// Re-sorts the current list immediately; switching back to None keeps the present order
        /// until the next reload.
        /// </summary>
        public PlayerSorting ListSorting
        {
            get { return _listSorting; }
            set
            {
                _listSorting = value;
                updateSorting();
                NotifyPropertyChanged("ListSorting");
            }
        }

        public Localizator Localizator { get; set; }
        public ICommand CreateNewPlayerCommand => _createNewPlayerCommand;
        public ICommand CreateNewTeamCommand => _createNewTeamCommand;
        public ICommand DeleteSelectedTeamCommand => _deleteSelectedTeamCommand;
        public ICommand EditSelectedTeamCommand => _editSelectedTeamCommand;
        public ICommand GoToLineupsCommand => _goToLinupsCommand;
        public ICommand RefreshTeamsCommand => _refreshTeamsCommand;
        public ICommand SendInvitationCommand => _sendInvitationCommand;

        /// <summary>
        /// The RelayCommand instances get can-execute delegates that read the current team
        /// selection and view flag. Create player, create team and refresh are BaseCommand
        /// instances, and no can-execute delegate is supplied for them.
        /// </summary>
        public RosterViewModel(
            ITeamRepository teamRepository,
            IPlayerRepository playerRespository,
            ILineRepository lineRepository,
            UtilityService utilityService, 
            IUserSettings userSettings,
            IOptionDialogPresenter dialogPresenter,
            ITextInputDialogPresenter textInputDialog,
            IWarningDialogPresenter warningDialog,
            Localizator localizator,
            Configuration configuration,
            IEventLogger eventLogger,
            SynchronizationService synchronizationService)
        {
            _teamRepository = teamRepository;
            _playerRepository = playerRespository;
            _lineRepository = lineRepository;
            _utilityService = utilityService;
            _userSettings = userSettings;

            _dialogPresenter = dialogPresenter;
            _textInputDialog = textInputDialog;
            _warningDialog = warningDialog;

            Localizator = localizator;
            _configuration = configuration;
            _eventLogger = eventLogger;
            _synchronizationService = synchronizationService;

            _createNewPlayerCommand = new BaseCommand((o) => { execute_CreateNewPlayer(o); });
            _createNewTeamCommand = new BaseCommand((o) => { execute_CreateNewTeam(o); });
            _deleteSelectedTeamCommand = new RelayCommand((o) => { execute_DeleteSelectedTeam(o); }, (o) => { return canExecute_DeleteSelectedTeam(o); }, this);
            _goToLinupsCommand = new RelayCommand((o) => { execute_GoToLineup(o); }, (o) => { return canExecute_GoToLineup(o); }, this);
            _refreshTeamsCommand = new BaseCommand((o) => { execute_RefreshTeams(o); });
            _sendInvitationCommand = new RelayCommand((o) => { execute_SendInvitation(o); }, (o) => { return canExecute_SendInvitation(o); }, this);
            _editSelectedTeamCommand = new RelayCommand((o) => { execute_EditSelectedTeam(o); }, (o) => { return canExecute_EditSelectedTeam(o); }, this);
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _eventLogger.Log("OpenRoster", null);
            _navigateAway = navigateAway;

            // if the user navigates from the edit team view, update the UI by selecting the team we edited
            Guid? editedTeamID = (parameters.Length > 0 && parameters[0] is Team) ? (parameters[0] as Team).Id : (Guid?)null;
            // When no Team is passed, the id is null, no team is selected and the all-players view
            // is shown.
            updateTeamList(editedTeamID);

            // These subscriptions pair with the removals in NavigateFrom; calling NavigateTo twice
            // without NavigateFrom adds each handler twice.
            _playerRepository.PlayersChanged += playersChangedEventHnadler;
            _synchronizationService.SynchronizationCompleted += newDataFromsync;

            // Checks the emails of every stored player, not only those currently listed.
            checkForExistingEmails(_playerRepository.GetAll().ToList());
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // Handlers are detached before the completion callback runs, so no player or sync
            // event refreshes this screen after it is left.
            _playerRepository.PlayersChanged -= playersChangedEventHnadler;
            _synchronizationService.SynchronizationCompleted -= newDataFromsync;

            navigationEnded.Invoke();
        }

        #region Command Methods

        private void execute_CreateNewPlayer(object o)
        {
            // SelectedTeam is null while all players are shown, so the editor then gets no team.
            _navigateAway("EditPlayer", new object[] { new Player(), SelectedTeam });
        }

        private void execute_CreateNewTeam(object o)
        {
            // Only expired coaches are limited here. For example, with a limit of 3 and 3 teams
            // listed, the purchase window opens with the exceeded-teams message and no name dialog
            // appears.
            if (_userSettings.UserRight == UserRight.ExpiredCoach && Teams.Count >= _configuration.CoachLimitedConfiguration.MaxNumberOfCreatedTeams)
            {
                _navigateAway("PurchuaseCoachLicenseWindow", new object[] { Localizator.GetTranslationByKey("Sales_Screen_Exceeded_Number_Of_Allowed_Teams") });
                return;
            }

            // The dialog callback receives the entered name. The team is stored first, then twelve
            // empty lines are stored and linked to it.
            _textInputDialog.Show(Localizator.GetTranslationByKey("Create_New_Team_Title"), (string text) =>
            {
                var team = new Team() { Name = text };
                _teamRepository.Add(team);

                var lines = new List<Line>(12);
                for (var i = 0; i < 12; i++)
                {
                    lines.Add(new Line());
                }

                _lineRepository.Add(lines);
                _teamRepository.UpdateLinesInTeam(team, lines);


                // Selecting the new team sets DisplayAllPlayers to false and loads its player
                // list.
                Teams.Add(team);
                SelectedTeam = team;
            }, null);
        }

        private void execute_DeleteSelectedTeam(object o)
        {
            // The team is removed only when the user confirms; the message is formatted with the
            // team name.
            _dialogPresenter.Show(Localizator.GetTranslationByKey("Delete_Team_Title"),
                    string.Format(
                        Localizator.GetTranslationByKey("Delete_Team_Message"), _selectedTeam.Name),
                    Localizator.GetTranslationByKey("Yes_Text"),
                    Localizator.GetTranslationByKey("No_Text"),
                    () =>
                    {
                        // Removes the team from the bound list before the stored data is deleted.
                        Teams.Remove(_selectedTeam);

                        // First need to remove all lines referencing the current team. Otherwise, the lines will not be deleted.
                        _lineRepository.Remove(_teamRepository.GetAllLinesInTeam(_selectedTeam));
                        _teamRepository.Remove(_selectedTeam);
                        // With no team selected, delete, edit and lineup commands report they
                        // cannot execute.
                        SelectedTeam = null;
                    }, null, null);
        }

        /// <summary>
        /// True only when a team is selected and the all-players view is off.
        /// </summary>
        private bool canExecute_DeleteSelectedTeam(object o)
        {
            if (_displayAllPlayers)
            {
                return false;
            }
            if (_selectedTeam == null)
            {
                return false;
            }
            return true;
        }

        private void execute_EditSelectedTeam(object o)
        {
            _navigateAway("EditTeam", new object[] { SelectedTeam });
        }

        /// <summary>
        /// Same rule as delete: a selected team and the all-players view off.
        /// </summary>
        private bool canExecute_EditSelectedTeam(object o)
        {
            if (_displayAllPlayers)
            {
                return false;
            }
            if (_selectedTeam == null)
            {
                return false;
            }
            return true;
        }

        private void execute_GoToLineup(object o)
        {
            _navigateAway("LineupsView", new object[] { SelectedTeam });
        }

        private bool canExecute_GoToLineup(object o)
        {
            // Only a selection is checked; the setters already clear the selection whenever the
            // all-players view is on.
            return SelectedTeam != null;
        }

        private void execute_RefreshTeams(object o)
        {
            // Keeps the current team selected if it is still in the reloaded list; otherwise falls
            // back to all players.
            updateTeamList(SelectedTeam?.Id);
        }

        private void execute_SendInvitation(object o)
        {
            // Any parameter that is not a Player is ignored.
            if (o is Player)
            {
                Player p = o as Player;

                // there is no email associated with the player
                if (string.IsNullOrEmpty(p.Email))
                {
                    _warningDialog.Show(Localizator.GetTranslationByKey("Invalid_Email_Title"), Localizator.GetTranslationByKey("Invalid_Email_Message"));
                    return;
                }
                else
                {
                    // Shown with an empty message while the request is made; the success or error
                    // callback shows the next dialog.
                    _warningDialog.Show(Localizator.GetTranslationByKey("Sending_Invitation_Title"), "");

                    _utilityService.SendInvitation(p.Email, _userSettings.UserId,
                        // if the operation succeeded then update the status and save the player
                        () =>
                        {
                            // Marks the player as invited and clears the SendInvitation flag
                            // before saving, so the stored record reflects the sent invitation.
                            p.SendInvitation = false;
                            p.UserStatus = UserStatus.Invited;
                            _playerRepository.Update(p);

                            _warningDialog.Show(Localizator.GetTranslationByKey("Invitation_Sent_Title").ToUpper(), Localizator.GetTranslationByKey("Invitation_Sent_Message"));
                        },
                        // there was an error while sending the invitation
                        (int code, string message) =>
                        {
                            // Only the service's message is shown; the error code is not used.
                            _warningDialog.Show(Localizator.GetTranslationByKey("Problem_Sending_Invitation_Title"), message);
                        });
                }
            }
        }

        private bool canExecute_SendInvitation(object o)
        {
            return true;
        }

        /// <summary>
        /// Reloads the visible list for every change, including deletions, and re-checks emails
        /// only for an inserted or updated player. The work is queued with
        /// MainThreadTaskScheduler.ScheduleTask rather than run inline.
        /// </summary>
        private void playersChangedEventHnadler(Player inserted, Player updated, Player deleted)
        {
            MainThreadTaskScheduler.ScheduleTask(() =>
            {
                updatePlayerList();
                
                if (inserted != null)
		        {
                    checkForExistingEmails(new List<Player>{ inserted });
		        }

                if (updated != null)
                {
                    checkForExistingEmails(new List<Player> { updated });
                }

            },1);
        }

        #endregion

        /// <summary>
        /// Three cases: all players, no team (the same collection is emptied in place) or the
        /// selected team's players (a new collection). Sorting is re-applied after each reload.
        /// </summary>
        private void updatePlayerList()
        {
            if (DisplayAllPlayers)
                Players = new ObservableCollection<Player>(_playerRepository.GetAll());
            else
                if (SelectedTeam == null)
                Players.Clear();
            else
                Players = new ObservableCollection<Player>(_teamRepository.GetAllPlayersInTeam(SelectedTeam));

            updateSorting();
        }

        /// <summary>
        /// Each case builds a new collection, replacing Players and raising its notification. LINQ
        /// OrderBy is stable, so ties keep load order; for example, numbers 7, 3, 10 become 3, 7,
        /// 10 under NumberAscending. Name sorting uses FirstName only.
        /// </summary>
        private void updateSorting()
        {
            switch (ListSorting)
            {
                case PlayerSorting.None:
                    return;
                case PlayerSorting.NameAscending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderBy(x => x.FirstName));
                        break;
                    }
                case PlayerSorting.NameDescending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderByDescending(x => x.FirstName));
                        break;
                    }
                case PlayerSorting.NumberAscending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderBy(x => x.Number));
                        break;
                    }
                case PlayerSorting.NumberDescending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderByDescending(x => x.Number));
                        break;
                    }
                case PlayerSorting.PositionAscending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderBy(x => x.Position));
                        break;
                    }
                case PlayerSorting.PositionDescending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderByDescending(x => x.Position));
                        break;
                    }
                case PlayerSorting.StickSideAscending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderBy(x => x.StickSide));
                        break;
                    }
                case PlayerSorting.StickSideDescending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderByDescending(x => x.StickSide));
                        break;
                    }
                case PlayerSorting.MailAscending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderBy(x => x.Email));
                        break;
                    }
                case PlayerSorting.MailDescending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderByDescending(x => x.Email));
                        break;
                    }
                case PlayerSorting.PhoneAscending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderBy(x => x.Phone));
                        break;
                    }
                case PlayerSorting.PhoneDescending:
                    {
                        Players = new ObservableCollection<Player>(Players.OrderByDescending(x => x.Phone));
                        break;
                    }
            }
        }

        private void updateTeamList(Guid? teamId)
        {
            // The list is rebuilt from the repository, so teams added or removed elsewhere appear
            // after a refresh or sync.
            Teams = new ObservableCollection<Team>(_teamRepository.GetAll());

            // by default lets select All Players, but if we have just edited a team then select that team
            Team t = Teams.FirstOrDefault(x => x.Id.Equals(teamId));
            if (t != null)
            {
                // This setter already turns the all-players view off and loads the team's players;
                // the next line only repeats the assignment and notifies.
                SelectedTeam = t;
                DisplayAllPlayers = false;
            }
            else
            {
                SelectedTeam = null;
                // Applied after clearing the selection, so the all-players list is loaded.
                DisplayAllPlayers = true;
            }

        }

        private void checkForExistingEmails(List<Player> players)
        {
            // Only non-empty emails are sent to the server, and only players with one are compared
            // in the callback.
            string[] emails = players.Where(x => !string.IsNullOrEmpty(x.Email)).Select(x => x.Email).ToArray();

            // The callback receives the existing users matched for the sent emails and walks the
            // same filtered players.
            _utilityService.GetExistingUsers(emails, delegate (IEnumerable<UtilityService.ExistingUser> response)
            {
                var existingUsers = new List<UtilityService.ExistingUser>(response);

                // go through the players in the list that have an e-mail
                foreach (Player p in players.Where(x => !string.IsNullOrEmpty(x.Email)))
                {
                    // Comparison applies ToLower and RemoveWhitespace to both addresses, so
                    // differences in letter case, and whatever RemoveWhitespace strips, do not
                    // prevent a match.
                    var existingUser = existingUsers.Find(x => x.Email.ToLower().RemoveWhitespace() == p.Email.ToLower().RemoveWhitespace());

                    //if the emails doesn't exists in the users repository
                    if (existingUser == null)
                    {
                        bool shouldSave = false;

                        //if the user's email is invalid and the email is not empty
                        if (p.UserStatus == UserStatus.InvalidEmail && string.IsNullOrEmpty(p.Email) == false)
                        {
                            p.UserStatus = UserStatus.CanBeInvited;
                            shouldSave = true;
                        }
                        //if the value is NONE
                        if (p.UserStatus == UserStatus.None)
                        {
                            p.UserStatus = UserStatus.CanBeInvited;
                            p.ApplicationType = ApplicationType.None;
                            shouldSave = true;
                        }
                        // if user exists but was deleted from the bakcend
                        if (p.UserStatus == UserStatus.ExistingUser)
                        {
                            p.UserStatus = UserStatus.CanBeInvited;
                            p.ApplicationType = ApplicationType.None;
                            shouldSave = true;
                        }

                        // The stored record is updated, and the change is copied onto the player
                        // in Players with the same Id, which may be a separate instance. Any
                        // exception is swallowed, so one failed save does not stop the loop.
                        if (shouldSave)
                        {
                            try
                            {
                                _playerRepository.Update(p);
                                var modelPlayer = Players.FirstOrDefault(x => x.Id == p.Id);

                                if (modelPlayer != null)
                                {
                                    modelPlayer.UserStatus = p.UserStatus;
                                    modelPlayer.ApplicationType = p.ApplicationType;
                                }
                            }
                            catch (Exception) {}
                        }
                    }
                    else //the email exists in the database
                    {
                        // Nothing changes when the application types already match. Otherwise the
                        // server's type is always copied, since the inner check repeats this
                        // condition.
                        if (p.ApplicationType != existingUser.ApplicationType)
                        {
                            bool shouldSave = false;

                            //if the user is not new, has a type and his status is not EXISTIND make it EXISTING
                            if (existingUser.ApplicationType != ApplicationType.None && p.UserStatus != UserStatus.ExistingUser)
                            {
                                p.UserStatus = UserStatus.ExistingUser;
                                shouldSave = true;
                            }
                            //if the type must be changed to that one upoon in the serverUser
                            if (p.ApplicationType != existingUser.ApplicationType)
                            {
                                p.ApplicationType = existingUser.ApplicationType;
                                shouldSave = true;
                            }

                            if (shouldSave)
                            {
                                try
                                {
                                    _playerRepository.Update(p);
                                    var modelPlayer = Players.FirstOrDefault(x => x.Id == p.Id);

                                    if (modelPlayer != null)
                                    {
                                        modelPlayer.UserStatus = p.UserStatus;
                                        modelPlayer.ApplicationType = p.ApplicationType;
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }, null);
        }
        
        private void newDataFromsync(SynchronizationResults changesSource)
        {
            // After a sync the team list is reloaded, keeping the selected team if it still exists
            // and otherwise showing all players.
            updateTeamList(DisplayAllPlayers ? null : SelectedTeam?.Id);
        }
    }
}
