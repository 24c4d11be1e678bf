/*
 * Hosts three package sources as tabs, swapping one sub-view at a time into a Border and tracking
 * which one is current. The sub-views are created once in the constructor and reused afterwards.
 * Navigation requests from sub-views are forwarded to the router received in NavigateTo. Leaving
 * this view first lets the current sub-view finish leaving, and only then runs the completion.
 */
using System;
using TELTALIA.ViewModels.Mobile;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Mobile
{
    /// <summary>
    /// Keeps one of three package sub-views in a Border at a time, and remembers which is current
    /// so a return visit reopens it.
    /// </summary>
    public class PackagesView : UserControl, INavigationAware
    {
        private readonly ArticleBrowserView _articleBrowserView;
        private readonly RecievedPackageBrowserView _recievedPackageBrowserView;
        private readonly PortalView _portalView;

        private RadioButton _freePackagesRadioButton;

        private RadioButton _recievedPackagesRadioButton;

        private RadioButton _portalRadioButton;
        
        private Border _subViewContainer;

        private Action<string, object[]> _navigationRequest;
        
        /// <summary>
        /// Null until the first tab switch. NavigateTo uses it to return to the last tab shown.
        /// </summary>
        private INavigationAware _currentView;
        
        public PackagesView()
        {    
        }
        
        [ActivatorUtilitiesConstructor]
        public PackagesView(IView<ArticleBrowserView> articleBrowserView,
                            IView<RecievedPackageBrowserView> recievedPackageBrowserView,
                            IView<PortalView> portalView)
        {
            // All three sub-views are built in the constructor, so they exist before OnInitialized
            // wires the tab buttons to them.
            _articleBrowserView = articleBrowserView.Create();
            _recievedPackageBrowserView = recievedPackageBrowserView.Create();
            _portalView = portalView.Create();
            Initialized += OnInitialized;
            InitializeComponent();
        }
        
        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/PackagesView.xaml");
        }

        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            _subViewContainer = FindName("SubViewContainer") as Border;
            _freePackagesRadioButton = FindName("FreePackagesRadioButton") as RadioButton;
            _recievedPackagesRadioButton = FindName("RecievedPackagesRadioButton") as RadioButton;
            _portalRadioButton = FindName("PortalRadioButton") as RadioButton;

            // Each tab's Checked event routes through naigateToView, so the outgoing sub-view
            // always gets to leave first.
            _freePackagesRadioButton.Checked += (s, e) =>
            {
                naigateToView(_articleBrowserView);
            };

            _recievedPackagesRadioButton.Checked += (s, e) =>
            {
                naigateToView(_recievedPackageBrowserView);
            };

            _portalRadioButton.Checked += (s, e) =>
            {
                naigateToView(_portalView);
            };
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            // On the first arrival, checking the free-packages tab lets its Checked handler do the
            // switch. Later arrivals call naigateToView directly, because setting IsChecked on an
            // already checked button raises no Checked event.
            if (_currentView == null) _freePackagesRadioButton.IsChecked = true;
            else if (_currentView == _articleBrowserView) naigateToView(_articleBrowserView);
            else if (_currentView == _recievedPackageBrowserView) naigateToView(_recievedPackageBrowserView);
            else if (_currentView == _portalView) naigateToView(_portalView);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // The completion passed in runs only after the current sub-view has finished leaving.
            _currentView.NavigateFrom(()=>
            {
                navigationEnded?.Invoke();
            });
        }
        
        /// <summary>
        /// The adapter handed to sub-views. It reads _navigationRequest at call time, so it always
        /// follows the router from the latest NavigateTo.
        /// </summary>
        private void requestNavigation(string viewName, object[] args)
        {
            _navigationRequest(viewName, args);
        }

        private void naigateToView(INavigationAware navigationAwareView)
        {
            var navigateTo = new Action(() =>
            {
                // If the target is already current, it is asked to leave and is then navigated to
                // again, which re-runs its own NavigateTo.
                _currentView = navigationAwareView;
                _subViewContainer.Child = navigationAwareView as UserControl;
                // Called without parameters, so the sub-view receives an empty params array.
                navigationAwareView.NavigateTo(requestNavigation);
            });
            
            if (_currentView != null)
            {
                _currentView.NavigateFrom(() => navigateTo());
            }
            else
            {
                navigateTo();
            }
        }
    }
}
