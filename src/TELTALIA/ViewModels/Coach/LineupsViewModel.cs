using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// The lines of a team and its players. One line at a time is edited; each change of its
    /// positions or colour is saved at once.
    /// </summary>
    public class LineupsViewModel : BaseViewModel
    {
        private readonly ITeamRepository _teamRepository;
        private Team _team;
        private ObservableCollection<Line> _lines;
        private ObservableCollection<Player> _players;
        private Line _editedLine;
        private Action<string, object[]> _navigateAway;

        public Team Team
        {
            get { return _team; }
            private set
            {
                _team = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<Line> Lines
        {
            get { return _lines; }
            set
            {
                _lines = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<Player> Players
        {
            get { return _players; }
            set
            {
                _players = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The line being edited; null shows the list of lines.
        /// </summary>
        public Line EditedLine
        {
            get { return _editedLine; }
            set
            {
                if (_editedLine != null)
                {
                    _editedLine.PropertyChanged -= editedLine_PropertyChanged;
                }

                _editedLine = value;

                if (_editedLine != null)
                {
                    _editedLine.PropertyChanged += editedLine_PropertyChanged;
                }

                NotifyPropertyChanged();
            }
        }

        public ICommand EditLineCommand { get; private set; }
        public ICommand BackCommand { get; private set; }

        public LineupsViewModel(ITeamRepository teamRepository)
        {
            _teamRepository = teamRepository;
            EditLineCommand = new BaseCommand(o => EditedLine = o as Line);
            BackCommand = new BaseCommand(execute_Back);
        }

        /// <summary>
        /// Expects parameters[0] to be the team.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _navigateAway = navigateAway;
            Team = parameters[0] as Team;
            EditedLine = null;
            Lines = new ObservableCollection<Line>(_teamRepository.GetAllLinesInTeam(Team));
            Players = new ObservableCollection<Player>(_teamRepository.GetAllPlayersInTeam(Team));
        }

        /// <summary>
        /// Leaves the edited line for the list of lines, and the list for the roster of the team.
        /// </summary>
        private void execute_Back(object o)
        {
            if (EditedLine != null)
            {
                EditedLine = null;
                return;
            }

            _navigateAway("RosterView", new object[] { Team });
        }

        private void editedLine_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            _teamRepository.UpdateLinesInTeam(Team, new List<Line> { sender as Line });
        }
    }
}
