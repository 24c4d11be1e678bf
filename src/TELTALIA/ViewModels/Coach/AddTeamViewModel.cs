/*
 * Shows every team from the repository so that one can be chosen. The add command, enabled only
 * while a team is selected, links that team to the package given on arrival. It then requests
 * navigation with the team as the only argument.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// Lets the user choose the team of a package. The window closes with the chosen team as its
    /// argument, so the package details reload the team's lines.
    /// </summary>
    public class AddTeamViewModel : BaseViewModel
    {
        private readonly ITeamRepository _teamRepository;
        private readonly IPackageRepository _packageRepository;
        private ObservableCollection<Team> _teams;
        private Team _selectedTeam;
        private Package _package;
        /// <summary>
        /// Set on each NavigateTo; the add command calls it to leave the view.
        /// </summary>
        private Action<string, object[]> _navigationRequest;

        public ObservableCollection<Team> Teams
        {
            get { return _teams; }
            set
            {
                _teams = value;
                NotifyPropertyChanged();
            }
        }

        public Team SelectedTeam
        {
            get { return _selectedTeam; }
            set
            {
                _selectedTeam = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand AddTeamCommand { get; private set; }

        public AddTeamViewModel(ITeamRepository teamRepository, IPackageRepository packageRepository)
        {
            _teamRepository = teamRepository;
            _packageRepository = packageRepository;
            // The predicate keeps the command disabled while no team is selected.
            AddTeamCommand = new RelayCommand(execute_AddTeam, o => SelectedTeam != null, this);
        }

        /// <summary>
        /// Expects parameters[0] to be the package that gets the team.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            // A parameter that is not a Package leaves _package null.
            _package = parameters[0] as Package;
            // Cleared on every arrival, so a choice from an earlier visit doesn't carry over; the
            // list is then read again so it shows the current teams.
            SelectedTeam = null;
            Teams = new ObservableCollection<Team>(_teamRepository.GetAll());
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        private void execute_AddTeam(object o)
        {
            // Stored before navigating, so whatever opens next sees the package with its team.
            _packageRepository.AddTeamToPackage(_package, SelectedTeam);
            _navigationRequest("AnyView", new object[] { SelectedTeam });
        }
    }
}
