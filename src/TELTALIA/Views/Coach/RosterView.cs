/*
 * Roster screen that binds RosterViewModel, turns header clicks into sort changes on the view
 * model and opens edit windows for teams and players. NavigateTo hands the view model this view's
 * own navigateToView instead of the outer callback. "EditTeam" and "EditPlayer" open a freshly
 * created window in the shared window content presenter, and any other name goes on to the stored
 * outer callback. When an edit window requests any navigation, it is asked to leave and then
 * closed, after which the teams are refreshed or the edited player is cleared. The mouse wheel
 * over the teams strip scrolls it sideways.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using TELTALIA.Helpers;
using TELTALIA.ViewModels.Coach;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;

namespace TELTALIA.Views.Coach
{
    public class RosterView : NoesisUserControl, INavigationAware
    {
        private readonly RosterViewModel _viewModel;
        /// <summary>
        /// Host for the edit windows; opened and closed only in navigateToView.
        /// </summary>
        private IWindowContentPresenter _windowContentPresenter;
        private readonly IView<EditPlayerWindow> _editPlayerWindow;
        private readonly IView<EditTeamWindow> _editTeamWindow;

        private Noesis.Button _nameHeader;
        private Noesis.Button _numberHeader;
        private Noesis.Button _positionHeader;
        private Noesis.Button _stickHeader;
        private Noesis.Button _mailHeader;
        private Noesis.Button _phoneHeader;

        /// <summary>
        /// Read only by selectedTeam_PropertyChanged to clear the list's selection.
        /// </summary>
        private Noesis.ListBox _teamList;
        private Noesis.ScrollViewer _teamsScrollviewer;

        private Action<string, object[]> _requestNavigation;

        public RosterView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public RosterView(RosterViewModel viewModel, IWindowContentPresenter windowContentPresenter, IView<EditPlayerWindow> editPlayerWindow, IView<EditTeamWindow> editTeamWindow)
        {
            _viewModel = viewModel;
            _windowContentPresenter = windowContentPresenter;
            _editPlayerWindow = editPlayerWindow;
            _editTeamWindow = editTeamWindow;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/RosterView.xaml");
        }

        /// <summary>
        /// All six header buttons share one click handler that tells them apart by sender.
        /// </summary>
        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            _nameHeader = FindName("NameHeader") as Noesis.Button;
            _numberHeader = FindName("NumberHeader") as Noesis.Button;
            _positionHeader = FindName("PositionHeader") as Noesis.Button;
            _stickHeader = FindName("StickHeader") as Noesis.Button;
            _mailHeader = FindName("MailHeader") as Noesis.Button;
            _phoneHeader = FindName("PhoneHeader") as Noesis.Button;
            _teamList = FindName("TeamList") as Noesis.ListBox;
            _teamsScrollviewer = FindName("TeamsScrollViewer") as Noesis.ScrollViewer;

            _nameHeader.Click += onPlayerListHeaderClick;
            _numberHeader.Click += onPlayerListHeaderClick;
            _positionHeader.Click += onPlayerListHeaderClick;
            _stickHeader.Click += onPlayerListHeaderClick;
            _mailHeader.Click += onPlayerListHeaderClick;
            _phoneHeader.Click += onPlayerListHeaderClick;
            // A preview handler runs before the ScrollViewer's own wheel handling; marking the
            // event handled below replaces vertical scrolling with sideways steps.
            _teamsScrollviewer.PreviewMouseWheel += scrollViewwer_PreviewMouseWheel;
        }

        protected override void OnUnloaded(object sender, Noesis.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The outer callback is kept for names navigateToView does not handle; the view model only
        /// ever sees navigateToView.
        /// </summary>
        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            _requestNavigation = requestNavigation;
            _viewModel.NavigateTo(navigateToView, parameters);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // The view model decides when leaving ends and calls navigationEnded.
            _viewModel.NavigateFrom(navigationEnded);
        }

        /// <summary>
        /// A new window instance is created for every edit request.
        /// </summary>
        private void navigateToView(string viewName, object[] args)
        {
            if (viewName.Equals("EditTeam"))
            {
                var editTeamWindow = _editTeamWindow.Create();
                _windowContentPresenter.Open(editTeamWindow);
                // The callback ignores the requested view name and arguments: any request from the
                // edit window makes it exit and close.
                editTeamWindow.NavigateTo((string viewName, object[] args) =>
                {
                    editTeamWindow.NavigateFrom(() =>
                    { 
                        // After the window has exited, the presenter is closed and the teams are
                        // reloaded, so the roster shows the edited team.
                        _windowContentPresenter.Close();
                        _viewModel.RefreshTeamsCommand.Execute(null);
                    });
                }, args);
            }
            else if (viewName.Equals("EditPlayer"))
            {
                var editPlayerWindow = _editPlayerWindow.Create();
                _windowContentPresenter.Open(editPlayerWindow);
                editPlayerWindow.NavigateTo((string viewName, object[] args) =>
                {
                    editPlayerWindow.NavigateFrom(() => 
                    {
                        _windowContentPresenter.Close();
                        // Clears the view model's edited player once the player window has closed.
                        _viewModel.EditedPlayer = null;
                    });
                }, args);
            }
            else
            {
                _requestNavigation(viewName, args);
            }
        }

        /// <summary>
        /// A negative Delta (wheel toward the user) steps right by one line, and any other value,
        /// zero included, steps left.
        /// </summary>
        private void scrollViewwer_PreviewMouseWheel(object sender, Noesis.MouseWheelEventArgs args)
        {
            if(args.Delta < 0)
            {
                _teamsScrollviewer.LineRight();
            }
            else
            {
                _teamsScrollviewer.LineLeft();
            }
            args.Handled = true;
        }

        /// <summary>
        /// Reacts only to SelectedTeam changes; when it becomes null, index -1 clears the ListBox
        /// selection so no stale team stays highlighted.
        /// </summary>
        private void selectedTeam_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(!e.PropertyName.Equals("SelectedTeam"))
            {
                return;
            }

            if(_viewModel.SelectedTeam == null)
            {
                _teamList.SelectedIndex = -1;
            }
        }
        
        /// <summary>
        /// Each header toggles its own column between Ascending and Descending, and a header for
        /// another column always starts at Ascending. Example: from NameAscending, Name gives
        /// NameDescending, then Name again gives NameAscending, and Number then gives
        /// NumberAscending.
        /// </summary>
        private void onPlayerListHeaderClick(object sender, Noesis.RoutedEventArgs args)
        {
            if(sender as Noesis.Button == _nameHeader)
            {
                if(_viewModel.ListSorting == RosterViewModel.PlayerSorting.NameAscending)
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.NameDescending;
                }
                else
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.NameAscending;
                }
            }

            if(sender as Noesis.Button == _numberHeader)
            {
                if(_viewModel.ListSorting == RosterViewModel.PlayerSorting.NumberAscending)
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.NumberDescending;
                }
                else
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.NumberAscending;
                }
            }
            if(sender as Noesis.Button == _positionHeader)
            {
                if(_viewModel.ListSorting == RosterViewModel.PlayerSorting.PositionAscending)
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.PositionDescending;
                }
                else
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.PositionAscending;
                }
            }
            if(sender as Noesis.Button == _stickHeader)
            {
                if(_viewModel.ListSorting == RosterViewModel.PlayerSorting.StickSideAscending)
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.StickSideDescending;
                }
                else
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.StickSideAscending;
                }
            }
            if(sender as Noesis.Button == _mailHeader)
            {
                if(_viewModel.ListSorting == RosterViewModel.PlayerSorting.MailAscending)
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.MailDescending;
                }
                else
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.MailAscending;
                }
            }
            if(sender as Noesis.Button == _phoneHeader)
            {
                if(_viewModel.ListSorting == RosterViewModel.PlayerSorting.PhoneAscending)
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.PhoneDescending;
                }
                else
                {
                    _viewModel.ListSorting = RosterViewModel.PlayerSorting.PhoneAscending;
                }
            }
        }
    }
}
