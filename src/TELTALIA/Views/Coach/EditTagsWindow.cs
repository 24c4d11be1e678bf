/*
 * Shows EditTagsViewModel in a window. The window has no buttons of its own and keeps no
 * navigation callback; the callback is passed only to the view model. Requests to navigate away
 * finish at once.
 */
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using UserControl = Noesis.UserControl;
using RoutedEventArgs = Noesis.RoutedEventArgs;

namespace TELTALIA.Views.Coach
{
    public class EditTagsWindow : NoesisUserControl
    {
        private EditTagsViewModel _viewModel;

        public EditTagsWindow()
        {
        }
        
        [ActivatorUtilitiesConstructor]
        public EditTagsWindow(EditTagsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/EditTagsWindow.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
        }

        /// <summary>
        /// EditFileView passes a callback here that refreshes the scene attributes and closes the
        /// window, so any call to it from the view model ends the tags editing.
        /// </summary>
        public void NavigateTo(System.Action<string, object[]> navigationRequest, params object[] parameters)
        {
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
    }
}
