/*
 * Hosts a sliding package panel that swaps among four embedded child views (a package browser, an
 * article browser, a received-package browser and a package details view), each placed in a named
 * Border from the XAML. The constructor creates the children through their IView factories and
 * loads the XAML. OnInitialized then finds the storyboards and containers, so the navigation
 * methods and handlers depend on it having run. Every child gets requestNavigationDelegate as its
 * navigation callback; it handles the package-related view names itself and passes any other name
 * up to the action stored by NavigateTo. _visibility records what is showing and decides what a
 * click, a drag start or leaving the view does.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using TELTALIA.Models;
using Microsoft.Extensions.DependencyInjection;
using NoesisExtensions.Utilities;
using Noesis;
using System;

namespace TELTALIA.Views.Coach
{
    public class PackageView : UserControl, INavigationAware
    {
        /// <summary>
        /// Child views created once in the constructor and attached to their Border containers in
        /// OnInitialized.
        /// </summary>
        private readonly PackageBrowserView _browserView;
        private readonly ArticleBrowserView _articleBrowserView;
        private readonly RecievedPackageBrowserView _recievedPackageBrowserView;
        private readonly PackageDetailsView _detailsView;

        private Noesis.Storyboard _showBrowserAnimation;
        private Noesis.Storyboard _hideBrowserAnimation;
        
        private Noesis.Storyboard _showPackageDetailsAnimation;
        private Noesis.Storyboard _hidePackageDetailsAnimation;
        
        private Noesis.Storyboard _showAnimation;        
        private Noesis.Storyboard _hideAnimation;
        
        private Noesis.Storyboard _hideCompleteAnimation;

        private Noesis.Button _packageButton;
        private Noesis.TextBlock _packageListText;
        private Noesis.TextBlock _closePackageText;

        private Noesis.Border _browserViewContainer;
        private Noesis.Border _articleBrowserViewContainer;
        private Noesis.Border _recievedPackageBrowserViewContainer;
        private Noesis.Border _detailsViewContainer;

        /// <summary>
        /// Current panel state. Button means collapsed to the toggle button, and None means the
        /// whole view was hidden by NavigateFrom.
        /// </summary>
        private PackageViewVisibility _visibility;

        private Localizator _localizator;

        /// <summary>
        /// Outer navigation callback from NavigateTo; receives every view name that
        /// requestNavigationDelegate does not handle itself.
        /// </summary>
        private Action<string, object[]> _requestNavigation;
        /// <summary>
        /// Held until the hide storyboard completes, then invoked by onHideAnimationCompleted.
        /// </summary>
        private Action _navigationEnded;

        /// <summary>
        /// Set only by the PackageBrowser, ArticleBrowser and RecievedPackageBrowser branches of
        /// requestNavigationDelegate, so "Back" and the toggle button return to the last list, not
        /// to details. It is null until one of them runs.
        /// </summary>
        private Tuple<string, object[]> _lastListRequest;

        /// <summary>
        /// Arguments saved by the PackageDetails branch and passed to the details view only when
        /// the show-details storyboard completes, then cleared.
        /// </summary>
        private object[] _detailsArguments;

        public PackageView()
        {
        }

        /// <summary>
        /// The constructor ActivatorUtilities picks; the parameterless one loads no XAML and hooks
        /// no events.
        /// </summary>
        [ActivatorUtilitiesConstructorAttribute]
        public PackageView(Localizator localizator, IView<PackageDetailsView> packageDetailsView, IView<PackageBrowserView> packageBrowserView, IView<ArticleBrowserView> articleBrowserView, IView<RecievedPackageBrowserView> recievedPackageBrowserView)
        {
            _localizator = localizator;
            _detailsView = packageDetailsView.Create();
            _browserView = packageBrowserView.Create();
            _articleBrowserView = articleBrowserView.Create();
            _recievedPackageBrowserView = recievedPackageBrowserView.Create();

            Initialized += OnInitialized;
            Unloaded += OnUnloaded;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/PackageView.xaml");
        }

        /// <summary>
        /// Storyboards are looked up by resource key and elements by name. The `as` casts yield
        /// null for a missing or differently typed element, and the member accesses that follow
        /// would then throw. The panel starts collapsed to the button.
        /// </summary>
        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            _showAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "ShowAnimation");
            _hideAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "HideAnimation");

            _showBrowserAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "ShowPackageListAnimation");
            _showPackageDetailsAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "ShowPackageDetailsAnimation");

            _hideBrowserAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "HidePackageListAnimation");
            _hidePackageDetailsAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "HidePackageDetailsAnimation");

            _hideCompleteAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Noesis.Storyboard>(this, "HideCompleteAnimation");

            _packageListText = FindName("PackageListText") as Noesis.TextBlock;
            _closePackageText = FindName("ClosePackageText") as Noesis.TextBlock;

            _detailsViewContainer = FindName("DetailsView") as Noesis.Border;
            // Children can only be attached here, once FindName can resolve the containers loaded
            // from the XAML.
            _detailsViewContainer.Child = _detailsView;

            _browserViewContainer = FindName("BrowserView") as Noesis.Border;
            _browserViewContainer.Child = _browserView;

            _articleBrowserViewContainer = FindName("ArticleBrowserView") as Noesis.Border;
            _articleBrowserViewContainer.Child = _articleBrowserView;

            _recievedPackageBrowserViewContainer = FindName("RecievedPackageBrowserView") as Noesis.Border;
            _recievedPackageBrowserViewContainer.Child = _recievedPackageBrowserView;

            _packageButton = FindName("PackageButton") as Noesis.Button;
            _packageButton.Click += onPackageButtonClick;

            // These handlers hand work to the details and browser views only after the slide
            // storyboards finish.
            _showPackageDetailsAnimation.Completed += showPackageDetailsAnimation_Completed;
            _hidePackageDetailsAnimation.Completed += hidePackageDetailsAnimation_Completed;
            _visibility = PackageViewVisibility.Button;

            // Lets a drag of a Scene or Team open the panel; see onDragOver.
            Singleton<DragDropManager>.Instance.OnDragStart += onDragOver;
        }

        #region INavigationAware-Interface Section
        /// <summary>
        /// Detaches the lifecycle handlers and the drag subscription, since the singleton's event
        /// would otherwise keep a reference to this view.
        /// </summary>
        private void OnUnloaded(object sender, Noesis.RoutedEventArgs e)
        {
            Initialized -= OnInitialized;
            Unloaded -= OnUnloaded;
            Singleton<DragDropManager>.Instance.OnDragStart -= onDragOver;
        }

        /// <summary>
        /// Stores the outer callback and refreshes the upper-cased localized labels on every call.
        /// With a single Package parameter it opens details directly. Otherwise it closes open
        /// details with the complete-hide storyboard, or plays the show storyboard, and ends in the
        /// Button state.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _requestNavigation = navigateAway;

            _packageListText.Text = _localizator.GetTranslationByKey("Package_List_Text").ToUpper();
            _closePackageText.Text = _localizator.GetTranslationByKey("Close_Package_List_Text").ToUpper();

            // Example: NavigateTo(cb, pkg) gives requestNavigationDelegate("PackageDetails",
            // [pkg]), which shows details and keeps [pkg] in _detailsArguments until the show
            // storyboard completes.
            if (parameters != null && parameters.Length == 1 && parameters[0] is Package)
            {
                requestNavigationDelegate("PackageDetails", parameters);
            }
            else
            {
                if (_visibility == PackageViewVisibility.Details)
                {
                    _detailsView.NavigateFrom(() =>
                    {
                        _hideCompleteAnimation.Begin();
                        _visibility = PackageViewVisibility.Button;
                    });
                }
                else
                {
                    _showAnimation.Begin();
                    _visibility = PackageViewVisibility.Button;
                }
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Leaving is never held back here; the exit sequence runs in NavigateFrom.
            navigateFrom();
        }

        /// <summary>
        /// In Details, the details view finishes its own exit first, and only then does the hide
        /// storyboard start. In every other state it starts at once. navigationEnded is not called
        /// here but from onHideAnimationCompleted.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            if(_visibility == PackageViewVisibility.Details)
            {
                _detailsView.NavigateFrom(() =>
                {
                    _navigationEnded = navigationEnded;
                    // Subscribed per call and removed by the handler itself, so each hide reports
                    // completion once.
                    _hideAnimation.Completed += onHideAnimationCompleted;
                    _hideAnimation.Begin();
                    _visibility = PackageViewVisibility.None;
                });
            }
            else
            {
                _navigationEnded = navigationEnded;
                _hideAnimation.Completed += onHideAnimationCompleted;
                _hideAnimation.Begin();

                // Leaves the open list's container visible for the next time the panel opens.
                if(_visibility == PackageViewVisibility.Articles)
                {
                    _articleBrowserViewContainer.Visibility = Noesis.Visibility.Visible;
                }

                if(_visibility == PackageViewVisibility.RecievedPackages)
                {
                    _recievedPackageBrowserViewContainer.Visibility = Noesis.Visibility.Visible;
                }
                _visibility = PackageViewVisibility.None;
            }
        } 

        /// <summary>
        /// Detaches before invoking, so a later NavigateFrom that subscribes again does not get a
        /// second call.
        /// </summary>
        private void onHideAnimationCompleted(object sender, Noesis.EventArgs e)
        {
            _hideAnimation.Completed -= onHideAnimationCompleted;
            _navigationEnded?.Invoke();
        }
        #endregion

        /// <summary>
        /// Toggles the panel. From Button it opens the last list (PackageBrowser by default) and
        /// slides the browser in. From any list state it lets that list's view exit, then slides
        /// back to Button. From Details it returns to the last list instead of closing. In None it
        /// does nothing.
        /// </summary>
        private void onPackageButtonClick(object sender, Noesis.RoutedEventArgs args)
        {
            if(_visibility == PackageViewVisibility.Button)
            {
                requestNavigationDelegate(GetLastListNavigationRequestOrDefault().Item1, GetLastListNavigationRequestOrDefault().Item2);
                _showBrowserAnimation.Begin();
            }
            else if(_visibility == PackageViewVisibility.Articles)
            {
                _articleBrowserView.NavigateFrom(() =>
                {
                    _hideBrowserAnimation.Begin();
                    _visibility = PackageViewVisibility.Button;
                });
            }
            else if(_visibility == PackageViewVisibility.RecievedPackages)
            {
                _recievedPackageBrowserView.NavigateFrom(() =>
                {
                    _hideBrowserAnimation.Begin();
                    _visibility = PackageViewVisibility.Button;
                });
            }
            else if(_visibility == PackageViewVisibility.List)
            {
                _browserView.NavigateFrom(() =>
                {
                    _hideBrowserAnimation.Begin();
                    _visibility = PackageViewVisibility.Button;
                });
            }
            else if(_visibility == PackageViewVisibility.Details)
            {
                _detailsView.NavigateFrom(() =>
                {
                    requestNavigationDelegate(GetLastListNavigationRequestOrDefault().Item1, GetLastListNavigationRequestOrDefault().Item2);
                });
            }
        }

        /// <summary>
        /// Does not store the default, so _lastListRequest stays null until a list branch of
        /// requestNavigationDelegate runs.
        /// </summary>
        private Tuple<string, object[]> GetLastListNavigationRequestOrDefault()
        {
            if(_lastListRequest != null)
            {
                return _lastListRequest;
            }
            return new Tuple<string, object[]>("PackageBrowser", new object[0]);
        }

        /// <summary>
        /// Drag-start handler from the DragDropManager singleton. Only a Scene or Team payload, and
        /// only while collapsed to Button, opens the panel: on the remembered list, or on
        /// ("PackageBrowser", empty) when none is remembered. In other states the panel is already
        /// open or hidden, so nothing happens.
        /// </summary>
        private void onDragOver(object data)
        {
            if(data is Scene || data is Team)
            {
                if (_visibility == PackageViewVisibility.Button && _lastListRequest != null)
                {
                    requestNavigationDelegate(_lastListRequest.Item1, _lastListRequest.Item2);
                    _showBrowserAnimation.Begin();
                }
                else if (_visibility == PackageViewVisibility.Button && _lastListRequest == null)
                {
                    requestNavigationDelegate("PackageBrowser", new object[0]);
                    _showBrowserAnimation.Begin();
                }
            }
        }

        /// <summary>
        /// When no arguments were stored (the PackageDetails branch saved null args), the package
        /// browser is shown instead of details.
        /// </summary>
        private void showPackageDetailsAnimation_Completed(object sender, Noesis.EventArgs e)
        {
            if (_detailsArguments != null)
            {
                _detailsView.NavigateTo(requestNavigationDelegate, _detailsArguments);
                _detailsArguments = null;
            }
            else
            {
                requestNavigationDelegate("PackageBrowser", null);
            }
        }

        /// <summary>
        /// Runs after every hide-details storyboard, including those started by the ArticleBrowser
        /// and RecievedPackageBrowser branches, so the package browser is navigated with null
        /// parameters each time details close.
        /// </summary>
        private void hidePackageDetailsAnimation_Completed(object sender, Noesis.EventArgs e)
        {
            _browserView.NavigateTo(requestNavigationDelegate, null);
        }
        /// <summary>
        /// Router handed to every child view. "Back" becomes the last list request, and the names
        /// checked below are handled here by switching containers and _visibility. Example:
        /// "ArticleBrowser" with args remembers the request, collapses the package browser and
        /// navigates and shows the article browser. It plays hide-details if details were open, and
        /// leaves the state Articles.
        /// </summary>
        private void requestNavigationDelegate(string viewName, params object[] args)
        {
            // Example: after ("RecievedPackageBrowser", a) was last opened, ("Back", x) is routed
            // as ("RecievedPackageBrowser", a) and x is dropped.
            if (viewName.Equals("Back"))
            {
                viewName = GetLastListNavigationRequestOrDefault().Item1;
                args = GetLastListNavigationRequestOrDefault().Item2;
            }

            if (!viewName.Equals("PackageBrowser") && !viewName.Equals("PackageDetails") && !viewName.Equals("ArticleBrowser") && !viewName.Equals("ArticleDetails") && !viewName.Equals("RecievedPackageBrowser") && !viewName.Equals("AnyView"))
            {
                // Unhandled names go to the outer navigator, which is null until NavigateTo has
                // run.
                _requestNavigation(viewName, args);
            }
            else
            {
                // Every inner container is collapsed first; the branch below then shows only the
                // one that applies.
                _articleBrowserViewContainer.Visibility = Noesis.Visibility.Collapsed;
                _recievedPackageBrowserViewContainer.Visibility = Noesis.Visibility.Collapsed;
                _detailsView.Visibility = Noesis.Visibility.Collapsed;

                if (viewName.Equals("PackageBrowser"))
                {
                    // Details are not remembered, so "Back" and the toggle button from details
                    // land on this list.
                    _lastListRequest = new Tuple<string, object[]>(viewName, args);
                    _browserViewContainer.Visibility = Noesis.Visibility.Visible;
                    _browserView.NavigateTo(requestNavigationDelegate, args);
                    // Checked before _visibility is overwritten below; otherwise the hide-details
                    // storyboard would never play.
                    if(_visibility == PackageViewVisibility.Details)
                    {
                        _hidePackageDetailsAnimation.Begin();
                    }
                    _visibility = PackageViewVisibility.List;
                    // The PackageBrowser branch uses FromRgba and the ArticleBrowser branch uses
                    // FromRgb with the same three channel values, so the browser view's
                    // PortalBackground depends on which list was opened last.
                    _browserView.Resources["PortalBackground"] = new Noesis.SolidColorBrush(ColorFactory.FromRgba(0.7f, 0.3f, 0.9f, 0f));
                }
                if (viewName.Equals("PackageDetails"))
                {
                    // The details container is shown and the state set now, but the details view
                    // itself is navigated later in showPackageDetailsAnimation_Completed, and the
                    // list containers are left as they are.
                    _detailsView.Visibility = Noesis.Visibility.Visible;
                    _visibility = PackageViewVisibility.Details;
                    _showPackageDetailsAnimation.Begin();
                    _detailsArguments = args;
                }
                if (viewName.Equals("ArticleBrowser"))
                {
                    _lastListRequest = new Tuple<string, object[]>(viewName, args);
                    // Collapsed so only the article list shows in place of the package browser.
                    _browserViewContainer.Visibility = Noesis.Visibility.Collapsed;
                    _articleBrowserView.NavigateTo(requestNavigationDelegate, args);
                    _articleBrowserViewContainer.Visibility = Noesis.Visibility.Visible;
                    if (_visibility == PackageViewVisibility.Details)
                    {
                        _hidePackageDetailsAnimation.Begin();
                    }
                    _visibility = PackageViewVisibility.Articles;
                    _browserView.Resources["PortalBackground"] = new Noesis.SolidColorBrush(ColorFactory.FromRgb(0.7f, 0.3f, 0.9f));
                }
                if (viewName.Equals("RecievedPackageBrowser"))
                {
                    _lastListRequest = new Tuple<string, object[]>(viewName, args);
                    _recievedPackageBrowserView.NavigateTo(requestNavigationDelegate, args);
                    _recievedPackageBrowserViewContainer.Visibility = Noesis.Visibility.Visible;
                    // As with articles, the package browser is collapsed so only the received list
                    // shows.
                    _browserViewContainer.Visibility = Noesis.Visibility.Collapsed;

                    if (_visibility == PackageViewVisibility.Details)
                    {
                        _hidePackageDetailsAnimation.Begin();
                    }
                    _visibility = PackageViewVisibility.RecievedPackages;
                }
                if (viewName.Equals("AnyView"))
                {
                    // "AnyView" folds the panel back to the button once the browser view has
                    // exited.
                    hidePackageList();
                }
            }
        }

        /// <summary>
        /// Collapses the browser container at once; the slide-out and the return to Button wait for
        /// the browser view's exit callback.
        /// </summary>
        private void hidePackageList()
        {
            _browserViewContainer.Visibility = Noesis.Visibility.Collapsed;
            _browserView.NavigateFrom(() =>
            {
                _hideBrowserAnimation.Begin();
                _visibility = PackageViewVisibility.Button;
            });
        }

        /// <summary>
        /// Panel states stored in _visibility; None is assigned only in NavigateFrom.
        /// </summary>
        private enum PackageViewVisibility
        {
            None,
            Button,
            RecievedPackages,
            Articles,
            List,
            PackagesInGroup,
            Details
        }
    }
}
