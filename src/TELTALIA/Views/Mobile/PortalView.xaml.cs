/*
 * Backs the portal view: the injected view model is set as DataContext before the XAML loads, and
 * navigation in and out is handed to that view model. A request to leave is granted at once.
 * NavigateFrom accepts a null completion callback, because the callback is invoked with a null
 * check.
 */
using System;
using Noesis;
using GALLANIX.MVVM;
using Microsoft.Extensions.DependencyInjection;
using TELTALIA.ViewModels.Mobile;
using TELTALIA.ViewModels.Shared;
using GALLANIX.MVVM.View;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Mobile
{
    public class PortalView : UserControl, INavigationAware
    {
        #region Private Member Variables

        private PortalViewModel _viewModel;

        #endregion

        #region Constructor

        public PortalView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public PortalView(PortalViewModel viewModel)
        {
            _viewModel = viewModel;

            Initialized += OnInitialized;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            DataContext = _viewModel;

            GUI.LoadComponent(this, $"Assets/Manager/Views/Mobile/PortalView.xaml");
        }

        #endregion

        #region Public Methods

        public void OnInitialized(object sender, EventArgs args)
        {

        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            // No navigation callback is kept by this view; only the view model receives it.
            _viewModel.NavigateTo(navigationRequest, parameters);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // Wrapping the callback lets callers pass null for navigationEnded.
            _viewModel.NavigateFrom(() => {
                navigationEnded?.Invoke();
            });
        }

        #endregion
    }
}
