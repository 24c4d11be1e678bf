/*
 * Shell of the coach area that shows one child view at a time (settings, messages, roster,
 * lineups, terms) in a single ContentPresenter and swaps them on radio-button clicks or child
 * requests. NavigateTo puts the settings view in place and plays the show animation; only when
 * that completes is the settings view navigated to. NavigateFrom runs a chain: the child's
 * RequestNavigateFrom, the child's NavigateFrom, then the view model's NavigateFrom, then clearing
 * and the hide animation. The caller's callback runs when the hide animation completes. A sync
 * indicator animation plays when the synchronization service has pending or new changes.
 */
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using Noesis;
using NoesisExtensions.Utilities;
using SqliteExtensions.Synchronization;
using System;
using Microsoft.Extensions.DependencyInjection;
using TELTALIA.ViewModels.Coach;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Coach
{
    public class CoachCornerView : NoesisUserControl, INavigationAware
    {
        private SynchronizationService _synchronizationService;
        private Storyboard _hideAnimation;
        private Storyboard _showAnimation;
        private RadioButton _settingsButton;
        private RadioButton _messagesButton;
        private RadioButton _rosterButton;
        private RadioButton _termsAndConditonsButton;
        private Storyboard _newSyncChangesAnimation;

        private ContentPresenter _content;
        private INavigationAware _currentView;

        private Action<string, object[]> _navigationRequest;
        private Action _navigationEnded;

        private SettingsView _settingsView;
        private MessagesView _messagesView;
        private RosterView _rosterView;
        private LineupsView _lineupsView;
        private TermsAndConditionsView _termsAndConditionsView;

        private CoachCornerViewModel _viewModel;

        public CoachCornerView()
        {
        }
        
        /// <summary>
        /// Each child view is created once, after the XAML loads, and reused on every navigation.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public CoachCornerView(CoachCornerViewModel viewModel, SynchronizationService synchronizationService, IView<SettingsView> settingsView, IView<TermsAndConditionsView> termsAndConditionsView, IView<MessagesView> messagesView, IView<RosterView> rosterView, IView<LineupsView> lineupsView)
        {
            _viewModel = viewModel;
            _synchronizationService = synchronizationService;
            
            InitializeComponent();

            _settingsView = settingsView.Create();
            _messagesView = messagesView.Create();
            _rosterView = rosterView.Create();
            _lineupsView = lineupsView.Create();
            _termsAndConditionsView = termsAndConditionsView.Create();
        }
        
        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/CoachCornerView.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            DataContext = _viewModel;


            _showAnimation = this.FindResourceInChildren<Storyboard>("ShowAnimation");
            _hideAnimation = this.FindResourceInChildren<Storyboard>("HideAnimation");
            _settingsButton = FindName("SettingsButton") as RadioButton;
            _messagesButton = FindName("MessagesButton") as RadioButton;
            _rosterButton = FindName("RosterButton") as RadioButton;
            _termsAndConditonsButton = FindName("TermsAndConditonsButton") as RadioButton;
            _newSyncChangesAnimation = this.FindResourceInChildren<Storyboard>("NewSyncChangesAnimation");
            _content = FindName("Content") as ContentPresenter;

            _settingsButton.Click += onSettingsButtonClick;
            _messagesButton.Click += onMessageButtonClick;
            _rosterButton.Click += onRosterButtonCLick;
            _termsAndConditonsButton.Click += onTermsAndConditionsButtonClick;

            // Pending changes start the animation at once; after that, each NewChanges event
            // starts it again.
            if (_synchronizationService.HasUnsynchronizedChanges())
            {
                _newSyncChangesAnimation.Begin();
            }

            _synchronizationService.NewChanges += (source) => { _newSyncChangesAnimation.Begin(); };
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            // Settings is always the first child, but its NavigateTo waits for
            // onShowAnimationCompleted.
            _currentView = _settingsView;
            _content.Content = _currentView;
            _viewModel.NavigateTo(null, null);

            // The handler removes itself when it runs, so it fires once per NavigateTo.
            _showAnimation.Completed += onShowAnimationCompleted;
            _showAnimation.Begin();
        }

        public void RequestNavigateFrom(Action executeNavigation)
        {
            executeNavigation();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _navigationEnded = navigationEnded;

            // Each step runs only when the one before it calls back, so a child that never calls
            // back stops the exit.
            _currentView.RequestNavigateFrom(() => { _currentView.NavigateFrom(
                () => { _viewModel.NavigateFrom(() => 
                {
                    // The settings and roster buttons are unchecked here.
                    _settingsButton.IsChecked = false;
                    _rosterButton.IsChecked = false;

                    _content.Content = null;

                    _hideAnimation.Begin();
                }); }); });

            // onAnimationCompleted removes itself and then calls the stored _navigationEnded.
            _hideAnimation.Completed += onAnimationCompleted;
        }

        /// <summary>
        /// Lineups and roster requests from children stay inside this shell; any other name is
        /// passed up to the caller of NavigateTo.
        /// </summary>
        private void requestNavigation(string viewName, params object[] parameters)
        {
            if(viewName.Equals(nameof(LineupsView)))
            {
                changeView(_lineupsView, parameters);
            }
            else if (viewName.Equals(nameof(RosterView)))
            {
                changeView(_rosterView, parameters);
            }
            else
            {
                _navigationRequest(viewName, parameters);
            }
        }

        private void onShowAnimationCompleted(object sender, EventArgs args)
        {
            _showAnimation.Completed -= onShowAnimationCompleted;

            _settingsButton.IsChecked = true;
            _content.Content = _currentView;
            _currentView.NavigateTo(requestNavigation, null);
        }

        private void onAnimationCompleted(object sender, EventArgs args)
        {
            _hideAnimation.Completed -= onAnimationCompleted;
            _navigationEnded();
        }

        private void onSettingsButtonClick(object sender, EventArgs args)
        {
            changeView(_settingsView, new object[0]);
        }

        private void onMessageButtonClick(object sender, EventArgs args)
        {
            // Opening messages clears the new-message flag before switching.
            _viewModel.HasNewMessage = false;
            changeView(_messagesView, new object[0]);
        }

        private void onRosterButtonCLick(object sender, EventArgs args)
        {
            changeView(_rosterView, new object[0]);
        }

        private void onTermsAndConditionsButtonClick(object sender, EventArgs args)
        {
            changeView(_termsAndConditionsView, new object[0]);
        }

        private void changeView(INavigationAware nextView, object[] parameters)
        {
            // The switch is queued through MainThreadTaskScheduler with a value of 10, and
            // _currentView is read when the task runs, not when the click happens.
            MainThreadTaskScheduler.ScheduleTask(() => 
            {
                Action onNavigateAway = () => 
                {
                    // Runs only after the old view finishes NavigateFrom. The new view is then
                    // shown, navigated with requestNavigation so it can ask for lineups or roster,
                    // and stored as the current view.
                    _content.Content = nextView;
                    nextView.NavigateTo(requestNavigation, parameters);
                    _currentView = nextView;
                };

                _currentView.RequestNavigateFrom(() => { _currentView.NavigateFrom(onNavigateAway); });
            }, 10);
        }
    }
}
