/*
 * Loads its XAML in the constructor and binds PurchuaseCoachLicenseViewModel as DataContext once
 * initialized. NavigateTo is forwarded to the view model, while RequestNavigateFrom and
 * NavigateFrom call their callbacks at once, so leaving this window is never delayed.
 */
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using TELTALIA.ViewModels.Coach;
using Microsoft.Extensions.DependencyInjection;
using System;
namespace TELTALIA.Views.Coach
{
    public class PurchuaseCoachLicenseWindow : NoesisUserControl, INavigationAware
    {
        private readonly PurchuaseCoachLicenseViewModel _viewModel;
       
        public PurchuaseCoachLicenseWindow()
        {
        }

        [ActivatorUtilitiesConstructor]
        public PurchuaseCoachLicenseWindow(PurchuaseCoachLicenseViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/PurchuaseCoachLicenseWindow.xaml");
        }

        /// <summary>
        /// Bound here, after the constructor has loaded the XAML, rather than in the constructor
        /// itself.
        /// </summary>
        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
        }

        protected override void OnUnloaded(object sender, Noesis.RoutedEventArgs args)
        {

        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _viewModel.NavigateTo(navigationRequest, parameters);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        /// <summary>
        /// Nothing to tear down, so completion is reported synchronously.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }
    }
}
