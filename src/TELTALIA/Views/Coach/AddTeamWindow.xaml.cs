/*
 * Backs the add-team window's XAML, with the injected view model as DataContext; the close and
 * discard buttons each ask for "AnyView" through the callback stored by NavigateTo. OnInitialized
 * wires the button handlers, and OnUnloaded detaches them and clears the button fields. The Loaded
 * handler wires them again, using a null close-button field as its sign that wiring is needed.
 * NavigateTo has to run before any click, since the handlers call the stored callback without a
 * check.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Noesis;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using System;
using TELTALIA.ViewModels.Coach;
using GALLANIX.UI.UserControls;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Coach
{
    public class AddTeamWindow : NoesisUserControl
    {
        #region Private Member Variables

        private readonly AddTeamViewModel _viewModel;

        private Button _closeButton;
        private Button _discardButton;

        private Action<string, object[]> _requestNavigation;

        #endregion

        #region Constructor

        public AddTeamWindow()
        {
        }

        [ActivatorUtilitiesConstructor]
        public AddTeamWindow(
            AddTeamViewModel viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, $"Assets/Manager/Views/Coach/AddTeamWindow.xaml");
        }

        /// <summary>
        /// Loaded is subscribed here as well, so loading again after OnUnloaded restores the button
        /// handlers.
        /// </summary>
        protected override void OnInitialized(object sender, EventArgs args)
        {
            DataContext = _viewModel;

            _closeButton = FindName("CloseButton") as Button;
            _discardButton = FindName("DiscardButton") as Button;

            _closeButton.Click += onCloseButtonClick;
            _discardButton.Click += onDiscardButtonClick;

            Loaded += onWindowLoaded;
        }

        /// <summary>
        /// Handlers are detached and the buttons released; they are looked up and wired
        /// again when the window is loaded again.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataContext = _viewModel;

            _closeButton.Click -= onCloseButtonClick;
            _discardButton.Click -= onDiscardButtonClick;
            _closeButton = null;
            _discardButton = null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the callback for the button handlers and passes it, with the parameters, on to
        /// the view model.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _requestNavigation = navigationRequest;
            _viewModel.NavigateTo(navigationRequest, parameters);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// On the first load the buttons are still wired from OnInitialized, so the non-null
        /// _closeButton makes this return early and no handler is attached twice.
        /// </summary>
        private void onWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (_closeButton != null)
                return;

            _closeButton = FindName("CloseButton") as Button;
            _discardButton = FindName("DiscardButton") as Button;

            _closeButton.Click += onCloseButtonClick;
            _discardButton.Click += onDiscardButtonClick;
        }

        private void onCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Sends an empty argument array rather than null.
            _requestNavigation("AnyView", new object[]{ });
        }

        private void onDiscardButtonClick(object sender, RoutedEventArgs e)
        {
            _requestNavigation("AnyView", new object[]{ });
        }

        #endregion
    }
}
