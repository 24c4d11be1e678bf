/*
 * Page whose back button asks to navigate to FileBrowserView. Entering plays the show animation
 * and hands the navigation callback straight to the view model. Leaving first lets the view model
 * finish, then plays the hide animation, and calls navigationEnded when it completes.
 */
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Noesis;
using NoesisExtensions.Utilities;
using System;
using Microsoft.Extensions.DependencyInjection;
using TELTALIA.ViewModels.Coach;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Coach
{
    public class CreateNewFileView : NoesisUserControl, INavigationAware
    {
        private readonly CreateNewFileViewModel _viewModel;

        private Storyboard _hideAnimation;
        private Storyboard _showAnimation;
        private Button _backButton;

        private Action<string, object[]> _navigateAway;
        private Action _navigationEnded;

        public CreateNewFileView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public CreateNewFileView(CreateNewFileViewModel viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/CreateNewFileView.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            DataContext = _viewModel;

            _showAnimation = this.FindResourceInChildren<Storyboard>("ShowAnimation");
            _hideAnimation = this.FindResourceInChildren<Storyboard>("HideAnimation");
            _backButton = FindName("BackButton") as Button;
            
            _backButton.Click += onBackButtonClick;
        }

        /// <summary>
        /// Detaches the click handler and drops the references; after this the animations are null,
        /// so NavigateTo would throw.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _backButton.Click -= onBackButtonClick;
            _showAnimation = null;
            _hideAnimation = null;
            _backButton = null;
            _navigateAway = null;
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _navigateAway = navigateAway;
            _showAnimation.Begin();
            _viewModel.NavigateTo(navigateAway, parameters);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Exiting through RequestNavigateFrom and then NavigateFrom calls the view model's
            // NavigateFrom once in each.
            _viewModel.NavigateFrom(() => { navigateFrom(); });
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(() =>
            {
                _navigationEnded = navigationEnded;

                _hideAnimation.Completed += onAnimationCompleted;
                _hideAnimation.Begin();
            });
        }

        private void onBackButtonClick(object sender, RoutedEventArgs args)
        {
            // The back request carries null as its argument array.
            _navigateAway(nameof(FileBrowserView), null);
        }

        private void onAnimationCompleted(object sender, EventArgs args)
        {
            // Removes itself so the next exit does not run it again.
            _hideAnimation.Completed -= onAnimationCompleted;
            _navigationEnded();
        }
    }
}
