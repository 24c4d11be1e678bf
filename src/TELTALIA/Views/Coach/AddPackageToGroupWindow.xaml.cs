/*
 * Backs the window for adding a package to a group. Once the XAML is initialized, the injected
 * view model becomes the DataContext, and the close and discard buttons both ask to navigate to
 * "AnyView". NavigateTo must supply the navigation callback before either button is clicked,
 * because the click handler calls the stored callback directly. Navigating away is handed to the
 * view model, while a request to leave is granted at once.
 */
using System;
using TELTALIA.ViewModels.Coach;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Noesis;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Coach
{
    public class AddPackageToGroupWindow : NoesisUserControl
    {
        #region Private Member Variables

        private readonly AddPackageToGroupViewModel _viewModel;

        private Button _closeButton;
        private Button _discardButton;

        private Action<string, object[]> _navigationRequest;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the view model unset and loads no XAML; dependency injection uses the constructor
        /// marked ActivatorUtilitiesConstructor instead.
        /// </summary>
        public AddPackageToGroupWindow()
        {
        }

        [ActivatorUtilitiesConstructor]
        public AddPackageToGroupWindow(
            AddPackageToGroupViewModel viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, $"Assets/Manager/Views/Coach/AddPackageToGroupWindow.xaml");
        }

        /// <summary>
        /// Both buttons are looked up by their XAML names and share one handler, so close and
        /// discard lead to the same navigation.
        /// </summary>
        protected override void OnInitialized(object sender, EventArgs args)
        {
            DataContext = _viewModel;

            _closeButton = FindName("CloseButton") as Button;
            _discardButton = FindName("DiscardButton") as Button;
            
            _closeButton.Click += requetsNavigation;
            _discardButton.Click += requetsNavigation;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The callback is kept for the button handler and is also given to the view model along
        /// with the same parameters.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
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

        private void requetsNavigation(object sender, RoutedEventArgs args)
        {
            // Passes null as the argument array, so the callback has to accept a null array.
            _navigationRequest("AnyView", null);
        }

        #endregion
    }
}
