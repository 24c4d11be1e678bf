/*
 * Shows a package with its scene list. It toggles between two detail containers as the view
 * model's selected scene changes, and the back button either clears that selection or leaves for
 * the package browser. NavigateTo resets the view on every arrival: the scene-details container is
 * shown, the files tab is checked, and the tab bar is laid out by package source. Leaving is
 * delegated to the view model, which decides when the completion runs. The restore panel and
 * preview overlay follow whether the restore command can run.
 */
using System;
using System.ComponentModel;
using TELTALIA.ViewModels.Mobile;
using GALLANIX.MVVM;
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Mobile
{
    public class PackageDetailsView: UserControl, INavigationAware
    {
        private readonly PackageDetailsViewModel _viewModel;
        private FrameworkElement _packageContainer;
        private FrameworkElement _sceneDetailsContainer;
        private FrameworkElement _restoreContainer;
        private FrameworkElement _showPreviewButtonOverlay;
        private ListBox _sceneList;

        private Button _backButton;

        private Button _restoreButton;
        
        private UniformGrid _tabButtons;

        /// <summary>
        /// The router saved by NavigateTo and used by the back button.
        /// </summary>
        private Action<string, object[]> _requestNavigation;
        
        public PackageDetailsView()
        {    
        }
        
        [ActivatorUtilitiesConstructor]
        public PackageDetailsView(PackageDetailsViewModel viewModel)
        {
            _viewModel = viewModel;
            // Subscribed before loading so the element lookups and event wiring run once the XAML
            // tree exists.
            Initialized += OnInitialized;     
            InitializeComponent();
        }
        
        private void InitializeComponent()
        {
            DataContext = _viewModel;
            GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/PackageDetailsView.xaml");
        }
        
        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            _packageContainer = FindName("PackageContainer") as FrameworkElement;
            _sceneDetailsContainer = FindName("SceneDetailsContainer") as FrameworkElement;
            _restoreContainer = FindName("RestoreContainer") as FrameworkElement;
            _showPreviewButtonOverlay = FindName("ShowPreviewButtonOverlay") as FrameworkElement;
            _sceneList = FindName("SceneList") as ListBox;
            _backButton = FindName("BackButton") as Button;
            _restoreButton = FindName("RestoreButton") as Button;
            _tabButtons = FindName("TabButtons") as UniformGrid;
            
            _backButton.Click += backButton_OnClick;
            // The restore elements' visibility changes only when the command raises
            // CanExecuteChanged; NavigateTo does not refresh it.
            _viewModel.RestoreSceneCommand.CanExecuteChanged += restoreSceneCommand_CanExecuteChanged;
            _viewModel.PropertyChanged += selectedSceneInPackage_PropertyChanged;
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _requestNavigation = navigateAway;
            _viewModel.NavigateTo(navigateAway, parameters);
            // Puts the containers in the same state that a null selected scene produces.
            _sceneDetailsContainer.Visibility = Visibility.Visible;
            _packageContainer.Visibility = Visibility.Collapsed;
            ((RadioButton)FindName("FilesButton")).IsChecked = true;
            
            // Shop packages get two columns, with the line-up and players tabs shown and the
            // right-side tab style on info. Every other source gets four columns, with those two
            // tabs collapsed and the center tab style on info.
            if (_viewModel.PackageSourceType == ViewModels.Shared.PackageDetailsViewModel.PackageSource.Shop)
            {
                _tabButtons.Columns = 2;
                ((FrameworkElement) FindName("LineUpButton")).Visibility = Visibility.Visible;
                ((FrameworkElement) FindName("PlayersButton")).Visibility = Visibility.Visible;
                ((FrameworkElement) FindName("InfoButton")).Style = FindResource("PackageDetailsRightSideBarTab") as Style;
            }
            else
            {
                _tabButtons.Columns = 4;
                ((FrameworkElement) FindName("LineUpButton")).Visibility = Visibility.Collapsed;
                ((FrameworkElement) FindName("PlayersButton")).Visibility = Visibility.Collapsed;
                ((FrameworkElement) FindName("InfoButton")).Style = FindResource("PackageDetailsCenterSideBarTab") as Style;
            }
        }
        
        /// <summary>
        /// Both leave calls go to the view model, so it alone decides whether and when the
        /// callbacks run.
        /// </summary>
        public void RequestNavigateFrom(Action requestNavigation)
        {
            _viewModel.RequestNavigateFrom(requestNavigation);
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }

        private void backButton_OnClick(object sender, RoutedEventArgs args)
        {
            // With a scene selected, back only clears the list selection. With none selected, it
            // asks the router for PackageBrowser, which MainView handles by showing the packages
            // view.
            if (_viewModel.SelectedSceneInPackage != null)
            {
                _sceneList.UnselectAll();
            }
            else
            {
                _requestNavigation("PackageBrowser", new object[0]);
            }
        }       

        /// <summary>
        /// Only SelectedSceneInPackage notifications switch the containers; other properties are
        /// ignored.
        /// </summary>
        private void selectedSceneInPackage_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(_viewModel.SelectedSceneInPackage))) return;
            if (_viewModel.SelectedSceneInPackage == null)
            {
                // Show package details 
                _sceneDetailsContainer.Visibility = Visibility.Visible;
                _packageContainer.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Show scene details
                _sceneDetailsContainer.Visibility = Visibility.Collapsed;
                _packageContainer.Visibility = Visibility.Visible;
            }
        }

        private void restoreSceneCommand_CanExecuteChanged(object sender, System.EventArgs args)
        {
            // When restore can run, the restore panel and the preview overlay are shown;
            // otherwise both are hidden.
            if (_viewModel.RestoreSceneCommand.CanExecute(null))
            {
                _restoreContainer.Visibility = Visibility.Visible;
                _showPreviewButtonOverlay.Visibility = Visibility.Visible;
            }
            else
            {
                _restoreContainer.Visibility = Visibility.Collapsed;
                _showPreviewButtonOverlay.Visibility = Visibility.Collapsed;
            }
        }
    }
}
