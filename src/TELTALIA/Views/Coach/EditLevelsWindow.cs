/*
 * Shows EditLevelsViewModel in a window, keeps the navigation callback and also hands it to the
 * view model. The close and discard buttons both call that callback with "AnyView" and null
 * arguments; EditFileView's callback ignores both, refreshes the attributes and closes the window.
 * Requests to navigate away complete at once, without any check.
 */
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using UserControl = Noesis.UserControl;
using RoutedEventArgs = Noesis.RoutedEventArgs;

namespace TELTALIA.Views.Coach
{
    public class EditLevelsWindow : NoesisUserControl
    {
        private EditLevelsViewModel _viewModel;

        private Button _closeButton;
        private Button _discardButton;

        private System.Action<string, object[]> _navigationRequest;

        public EditLevelsWindow()
        {
        }
        
        [ActivatorUtilitiesConstructor]
        public EditLevelsWindow(EditLevelsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/EditLevelsWindow.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            
            _closeButton = FindName("CloseButton") as Button;
            _discardButton = FindName("DiscardButton") as Button;

            _closeButton.Click += OnClose;
            _discardButton.Click += OnClose;
        }

        /// <summary>
        /// Removes the click handlers added in OnInitialized, so the buttons no longer call back
        /// into this window.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            _closeButton.Click -= OnClose;
            _discardButton.Click -= OnClose;
        }

        /// <summary>
        /// Must run before any button click; until then _navigationRequest is null.
        /// </summary>
        public void NavigateTo(System.Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            _viewModel.NavigateTo(navigationRequest, parameters);
        }
        
        public void RequestNavigateFrom(System.Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(System.Action navigationEnded)
        {
            navigationEnded();
        }
        
        private void OnClose(object sender, RoutedEventArgs e)
        {
            _navigationRequest("AnyView", null);
        }
    }
}
