/*
 * Shows the players of one team as a checklist and writes the checked ones back. NavigateTo fills
 * Team, Players and the navigation callback, and Save reads all three, so NavigateTo has to run
 * first. Players are matched to the team by Id, and saving replaces the team's players with the
 * checked set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// Chooses the players of a team from all players of the roster; the team's own players are
    /// checked at the start. Saving writes the checked players as the team and closes the window.
    /// </summary>
    public class EditTeamViewModel : BaseViewModel
    {
        private readonly ITeamRepository _teamRepository;
        private readonly IPlayerRepository _playerRepository;
        private Team _team;
        private ObservableCollection<SelectableItem<Player>> _players;
        private Action<string, object[]> _navigationRequest;

        public Team Team
        {
            get { return _team; }
            private set
            {
                _team = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<SelectableItem<Player>> Players
        {
            get { return _players; }
            set
            {
                _players = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand SaveCommand { get; private set; }

        public EditTeamViewModel(ITeamRepository teamRepository, IPlayerRepository playerRepository)
        {
            _teamRepository = teamRepository;
            _playerRepository = playerRepository;
            SaveCommand = new BaseCommand(execute_Save);
        }

        /// <summary>
        /// Expects parameters[0] to be the team to edit.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            Team = parameters[0] as Team;

            // Team members are matched by Id, not by reference, so the two repository calls may
            // return different objects for the same player.
            var inTeam = _teamRepository.GetAllPlayersInTeam(Team).Select(x => x.Id).ToList();
            // Players are sorted by last name, then first name, and shown as "First Last". For
            // example, with all players {A, B, C} and team {A, B}, A and B start checked and C
            // does not.
            Players = new ObservableCollection<SelectableItem<Player>>(_playerRepository.GetAll()
                .OrderBy(x => x.LastName).ThenBy(x => x.FirstName)
                .Select(x => new SelectableItem<Player>(x, inTeam.Contains(x.Id)) { DisplayName = x.FirstName + " " + x.LastName }));
        }

        private void execute_Save(object o)
        {
            // The whole checked set is passed, not the changes. Unchecking C and checking nothing
            // else sends only the players still checked.
            _teamRepository.UpdatePlayersInTeam(Team, Players.Where(x => x.IsChecked).Select(x => x.Item).ToList());
            // The edited team is handed back to the view that opened the window.
            _navigationRequest("AnyView", new object[] { Team });
        }
    }
}
