/*
 * Shows EditPlayerViewModel and closes through the stored navigation callback, like the other
 * coach windows. It derives from Noesis UserControl directly, so it wires its own Initialized
 * handler.
 */
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Coach
{
    public class EditPlayerWindow : UserControl
    {
        private EditPlayerViewModel _viewModel;
        
        private Button _closeButton;
        
        private System.Action<string, object[]> _navigationRequest;
        
        public EditPlayerWindow()
        {
        }
        
        [ActivatorUtilitiesConstructor]
        public EditPlayerWindow(EditPlayerViewModel viewModel)
        {
            // Subscribed before the XAML load, so the handler sees the Initialized event that
            // loading raises; the view model is stored before the load as well.
            Initialized += OnInitialized;
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/EditPlayerWindow.xaml");
        }

        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            // Unsubscribes on its first run, so the binding and the click handler are set up only
            // once.
            Initialized -= OnInitialized;
            DataContext = _viewModel;
            
            _closeButton = FindName("CloseButton") as Button;
            _closeButton.Click += onCloseButtonClick;
        }
        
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
        
        /// <summary>
        /// Sends "AnyView" with null arguments; NavigateTo must have run first.
        /// </summary>
        private void onCloseButtonClick(object sender, RoutedEventArgs e)
        {
            _navigationRequest("AnyView", null);
        }
    }
}
