/*
 * Thin view over RecievedPackageBrowserViewModel: all three navigation calls go straight to the
 * view model, and the only logic here wires the BackButtonInList button. The callback from
 * NavigateTo is kept so that button can request "PackageBrowser" with no arguments. In PackageView
 * that callback is requestNavigationDelegate, which switches the panel back to the package list.
 */
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using TELTALIA.Models;
using TELTALIA.ViewModels.Shared;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using System;

namespace TELTALIA.Views.Coach
{
    public class RecievedPackageBrowserView : UserControl, INavigationAware
    {
        private readonly RecievedPackageBrowserViewModel _viewModel;
        private Action<string, object[]> _requestNavigation;

        public RecievedPackageBrowserView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public RecievedPackageBrowserView(RecievedPackageBrowserViewModel viewModel)
        {
            _viewModel = viewModel;
            Initialized += OnInitialized;
            Unloaded += OnUnloaded;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/RecievedPackageBrowserView.xaml");
        }

        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            var backInListButton = FindName("BackButtonInList") as Noesis.Button;
            // The lambda reads _requestNavigation at click time, so it uses the callback from the
            // latest NavigateTo.
            backInListButton.Click += (object sender, Noesis.RoutedEventArgs e) => 
            { 
                _requestNavigation("PackageBrowser", new object[0]); 
            };
        }

        /// <summary>
        /// Unhooks only the lifecycle handlers; the button's click lambda stays attached to the
        /// button.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Initialized -= OnInitialized;
            Unloaded -= OnUnloaded;
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _requestNavigation = navigateAway;
            _viewModel.NavigateTo(navigateAway, parameters);
        }

        public void RequestNavigateFrom(Action requestNavigation)
        {
            _viewModel.RequestNavigateFrom(requestNavigation);
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }
    }
}
