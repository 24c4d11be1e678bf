/*
 * Backs the list of received files, with the view model as DataContext from before the XAML loads.
 * After each NavigateTo, the label named EmptyListMessageLabel is shown when the view model's
 * RecievedFiles is empty and collapsed otherwise. The label is fetched in OnInitialized, which
 * must have run before NavigateTo. Leaving is handed to the view model, both for the request and
 * for the navigation itself.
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
    public class RecievedPackageBrowserView : UserControl, INavigationAware
    {
        #region Private Member Variables

        private RecievedPackageBrowserViewModel _viewModel;

        private Label _emptyListMessageLabel;

        #endregion

        #region Constructor

        public RecievedPackageBrowserView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public RecievedPackageBrowserView(RecievedPackageBrowserViewModel viewModel)
        {
            _viewModel = viewModel;

            Initialized += OnInitialized;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            DataContext = _viewModel;

            GUI.LoadComponent(this, $"Assets/Manager/Views/Mobile/RecievedPackageBrowserView.xaml");
        }

        #endregion

        #region Public Methods

        public void OnInitialized(object sender, EventArgs args)
        {
            _emptyListMessageLabel = FindName("EmptyListMessageLabel") as Label;
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _viewModel.NavigateTo(navigateAway, parameters);

            // The count is read after the view model's NavigateTo, so it reflects whatever that
            // call set up; for example, zero files shows the message.
            if(_viewModel.RecievedFiles.Count != 0)
            {
                _emptyListMessageLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                _emptyListMessageLabel.Visibility = Visibility.Visible;
            }
        }

        public void RequestNavigateFrom(Action requestNavigation)
        {
            _viewModel.RequestNavigateFrom(requestNavigation);
        }

        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }

        #endregion
    }
}
