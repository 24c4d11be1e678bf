/*
 * Shows EditTeamViewModel with a close button, which calls the stored navigation callback with
 * "AnyView" and an empty argument array. Unlike the other coach windows, it clears its DataContext
 * and drops the button reference when unloaded. Navigating away is never delayed.
 */
using System;
using TELTALIA.ViewModels.Coach;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Coach
{
    public class EditTeamWindow : NoesisUserControl
    {
        private EditTeamViewModel _viewModel;
        
        private Button _closeButton;

        private ComboBox _playerPositionSelection;
        private ComboBox _playerSideSelection;
        
        private Action<string, object[]> _navigationRequest;
        
        public EditTeamWindow()
        {
        }
        
        [ActivatorUtilitiesConstructor]
        public EditTeamWindow(EditTeamViewModel viewModel)
        {
            // Set before loading, because loading the XAML raises OnInitialized, which assigns it as
            // DataContext.
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/EditTeamWindow.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            
            _closeButton = FindName("CloseButton") as Button;
            
            _closeButton.Click += onCloseButtonClick;
        }

        /// <summary>
        /// Clearing DataContext releases the bindings to the view model. The handler is removed
        /// before the button reference is set to null, because after that the button could no
        /// longer be reached.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            base.DataContext = null;
            _closeButton.Click -= onCloseButtonClick;
            
            _closeButton = null;
        }

        /// <summary>
        /// Must run before any click; the close handler calls _navigationRequest without a null
        /// check.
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
            navigationEnded();
        }

        private void onCloseButtonClick(object sender, Noesis.EventArgs args)
        {
            // Sends an empty array rather than null, so a receiver that reads the arguments gets
            // zero items instead of a null reference.
            _navigationRequest("AnyView", new object[] {});
        }
    }
}
