/*
 * Lists the coach's packages and connects the list to the shared DragDropManager. A package can be
 * dragged out by its drag icon, and a scene or team dragged over a single-type package highlights
 * it with a popup and is added to it on drop. Navigation requests from the view model pass through
 * requestNavigationDelegate. That method handles the browser's own refresh and the add-to-group
 * window locally and forwards any other view name to the navigator stored by NavigateTo. Pointer
 * and drag handling is skipped unless the application type is Coach. The start point of a package
 * drag is kept until the drop to decide when the browser should give way.
 */
using GALLANIX;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using NoesisExtensions;
using NoesisExtensions.Utilities;
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using Noesis;
using BestHTTP;
using TELTALIA.Models;
using TELTALIA.Services;
using TELTALIA.DataAccess;
using TELTALIA.ViewModels.Shared;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Sinks.File;
using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;
using Serilog.Extensions.Logging;
using Serilog.Sinks.Http;
using Serilog.Formatting.Compact;
using Microsoft.Extensions.Logging.Abstractions;
using GALLANIX.UI;

namespace TELTALIA.Views.Coach
{
    public class PackageBrowserView : UserControl, GALLANIX.MVVM.INavigationAware
    {
        private readonly PackageBrowserViewModel _viewModel;
        private readonly IUserSettings _userSettings;
        private readonly IWindowContentPresenter _windowContentPresenter;
        /// <summary>
        /// Created once in the constructor and reused every time the add-to-group window is opened.
        /// </summary>
        private readonly AddPackageToGroupWindow _addPackageToGroupWindow;

        //controls from xaml
        private ItemsControl _packageList;
        /// <summary>
        /// Button of the package item whose popup currently shows the drag highlight, or null.
        /// </summary>
        private Button _lastPackageItemDragedOver;
        private FrameworkElement _packagesContainer;
        private FrameworkElement _dragIconVisibilityPlaceholder;
        private ScrollViewer _scrollViewer;
        private Border _packageGroupViewContainer;
        /// <summary>
        /// Navigator passed to NavigateTo; view names this view does not handle are sent through
        /// it.
        /// </summary>
        private Action<string, object[]> _requestNavigation;


        /// <summary>
        /// Pointer position where the current package drag began, in list coordinates; reset to the
        /// origin after a drop.
        /// </summary>
        private Point _mousePosition;

        public PackageBrowserView()
        {

        }

        [ActivatorUtilitiesConstructor]
        public PackageBrowserView(
            PackageBrowserViewModel viewModel,
            IUserSettings userSettings,
            IView<AddPackageToGroupWindow> addPackageToGroupWindow,
            IWindowContentPresenter windowContentPresenter)
        {
            _viewModel = viewModel;
            _userSettings = userSettings;
            _windowContentPresenter = windowContentPresenter;
            _addPackageToGroupWindow = addPackageToGroupWindow.Create();
            // The view attaches its own Initialized and Unloaded handlers, and OnUnloaded detaches
            // both.
            Initialized += OnInitialized;
            Unloaded += OnUnloaded;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, @"Assets/Manager/Views/Coach/PackageBrowserView.xaml");
        }

        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            _packageList = FindName("PackageList") as ItemsControl;
            _scrollViewer = FindName("ScrollViewer") as ScrollViewer;
            _packagesContainer = FindName("PackagesContainer") as FrameworkElement;
            _dragIconVisibilityPlaceholder = FindName("DragIconVisibilityPlaceholder") as FrameworkElement;

            // Handlers are added to the shared DragDropManager singleton and removed when the view
            // is unloaded.
            Singleton<DragDropManager>.Instance.OnDrag += onDragOver;
            Singleton<DragDropManager>.Instance.OnDragDrop += onDragDrop;

            // The two drop handlers run in the order added: onDragDrop first, then onDragEnd
            // resets the start position.
            Singleton<DragDropManager>.Instance.OnDragDrop += onDragEnd;

            // Touch and mouse presses both go through checkForDragStart; a touch release drops any
            // touch capture the list holds.
            _packageList.PreviewTouchDown += scenesListbox_PreviewTouchDown;
            _packageList.TouchUp += scenesListbox_TouchUp;

            _packageList.PreviewMouseDown += packageList_PreviewMouseDown;

        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The drag manager handlers and the view's own two are removed; the list input
            // handlers stay attached.
            Singleton<DragDropManager>.Instance.OnDrag -= onDragOver;
            Singleton<DragDropManager>.Instance.OnDragDrop -= onDragDrop;
            Singleton<DragDropManager>.Instance.OnDragDrop -= onDragEnd;
            Initialized -= new Noesis.EventHandler(OnInitialized);
            Unloaded -= OnUnloaded;
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _requestNavigation = navigateAway;
            // The view model gets requestNavigationDelegate rather than the caller's navigator, so
            // some of its requests are handled inside this view.
            _viewModel.NavigateTo(requestNavigationDelegate, parameters);

            //drag visibility placeholder
            if (Singleton<DragDropManager>.Instance.HasRegisteredType(typeof(Models.Package)))
            {
                // Shown only while the drag manager has Package registered as a draggable type.
                _dragIconVisibilityPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _dragIconVisibilityPlaceholder.Visibility = Visibility.Collapsed;
            }
        }

        public void RequestNavigateFrom(Action requestNavigation)
        {
            // Whether to leave, and when navigation has ended, are both left to the view model.
            _viewModel.RequestNavigateFrom(requestNavigation);
        }
        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }


        private void requestNavigationDelegate(string viewName, params object[] args)
        {
            //this is called in the viewmodel to reqeust navigating away from this
            //except for add package window, to view actions executed in children of this

            if (viewName.Equals("PackageBrowser") || viewName.Equals("AddPackageToGroup"))
            {
                // Only these two names stay inside this view, and each is tested separately.
                if (viewName.Equals("AddPackageToGroup"))
                {
                    _windowContentPresenter.Open(_addPackageToGroupWindow);
                    // The reused window receives the request's args. Whatever view it asks for
                    // next, it is navigated from and the presenter is closed.
                    _addPackageToGroupWindow.NavigateTo(
                    (viewNAme, args) =>
                    {
                        _addPackageToGroupWindow.NavigateFrom(
                        () =>
                        {
                            _windowContentPresenter.Close();
                        });

                    },
                    args);
                }

                if (viewName.Equals("PackageBrowser"))
                {
                    _viewModel.UpdatePackageList();
                    // After the list is reloaded, the container is made visible again.
                    _packagesContainer.Visibility = Visibility.Visible;
                }
            }

            else
            {
                // Any other name goes to the navigator stored by NavigateTo, so NavigateTo must
                // have run first.
                _requestNavigation(viewName, args);
            }
        }


        //packages
        private void onDragOver(object data, Func<UIElement, Point> getPosition)
        {
            // Highlighting and drag-away only apply to the coach application.
            if (_userSettings.ApplicationType != ApplicationType.Coach)
                return;

            // The bounds test uses the position minus the vertical scroll offset, while the hit
            // test uses the unadjusted position. Example: for a list 400 wide and 600 high,
            // scrolled by 200, a pointer at (50, 250) gives (50, 50), which is inside the bounds,
            // so the hit test runs.
            if (data is Scene || data is Models.Team)
            {
                //translate for scroll offset
                Vector position = translateDragPosition(getPosition(_packageList)) - new Point() { Y = _scrollViewer.VerticalOffset };

                //clipping
                if (position.X < _packageList.ActualWidth && position.X > 0 && position.Y < _packageList.ActualHeight && position.Y > 0)
                {
                    //getting scene item
                    var result = VisualTreeHelper.HitTest(_packageList, translateDragPosition(getPosition(_packageList)));
                    var hitObj = result.VisualHit;

                    if (hitObj != null)
                    {
                        //parent being contentpresenter which presents item in items control
                        ContentPresenter itemBeingDraggedOver = null;
                        var possibleParent = hitObj;
                        // Walks up from the hit visual to the first ContentPresenter, which is one
                        // package item's container. Reaching the list itself first leaves it null,
                        // meaning the pointer is over no item.
                        while (possibleParent != null)
                        {
                            if (possibleParent is ContentPresenter)
                            {
                                itemBeingDraggedOver = possibleParent as ContentPresenter;
                                break;
                            }

                            if (possibleParent == _packageList)
                                break;
                            possibleParent = VisualTreeHelper.GetParent(possibleParent);
                        }

                        // Any exception while highlighting, for example the item's first child not
                        // being a FrameworkElement, is caught and clears the highlight.
                        try
                        {
                            if (itemBeingDraggedOver == null)
                            {
                                if (_lastPackageItemDragedOver != null)
                                {
                                    setPopupOpen(_lastPackageItemDragedOver, false);
                                }
                                return;
                            }

                            //get button within
                            Button button = (VisualTreeHelper.GetChild(itemBeingDraggedOver, 0) as FrameworkElement).FindName("Grid") as Button;

                            // The Button named Grid inside the item's first child carries the
                            // popup; without it there is nothing to highlight.
                            if (button == null)
                            {
                                _lastPackageItemDragedOver = null;
                                setPopupOpen(_lastPackageItemDragedOver, false);
                                return;
                            }

                            //if its not a group type, dont alow to be set by place holder
                            Models.Package dataContext = (itemBeingDraggedOver as FrameworkElement).DataContext as Models.Package;
                            // Packages of any type other than Single are never highlighted; an
                            // item whose data context is not a Package still is.
                            if (dataContext != null && dataContext.Type != PackageType.Single)
                            {
                                setPopupOpen(_lastPackageItemDragedOver, false);
                                _lastPackageItemDragedOver = null;
                                return;
                            }


                            //unhighlight last
                            if (_lastPackageItemDragedOver != null)
                            {
                                // Closing the old popup before opening the new one moves the
                                // highlight rather than adding a second one.
                                setPopupOpen(_lastPackageItemDragedOver, false);
                            }

                            //highlight this
                            setPopupOpen(button, true);
                            _lastPackageItemDragedOver = button;
                        }
                        //if our last item was over, but no more, set that back
                        catch
                        {
                            if (_lastPackageItemDragedOver != null)
                            {
                                setPopupOpen(_lastPackageItemDragedOver, false);
                            }
                            _lastPackageItemDragedOver = null;
                        }

                    }
                }
                else
                {
                    // Outside the list bounds, the highlight is cleared.
                    if (_lastPackageItemDragedOver != null)
                    {
                        setPopupOpen(_lastPackageItemDragedOver, false);
                    }

                    _lastPackageItemDragedOver = null;
                }
            }

            //if we are dragging a package, (and mouse moved away from starting point) allow package browser to close so that packages can be add to workouts
            if (data is Models.Package)
            {
                //the mouse position moved, but wasnt mouse down start
                if (NoesisHelper.Norm(_mousePosition, getPosition(_packageList)) > 30)
                {
                    // Movement is measured against the start point recorded by checkForDragStart.
                    // Once past 30, every further drag-over call repeats this request.
                    _requestNavigation?.Invoke("AnyView", null);
                }
            }
        }

        private void onDragDrop(object data, Func<UIElement, Point> getPosition)
        {
            if (_userSettings.ApplicationType != ApplicationType.Coach)
                return;

            // Unlike drag-over, Package data also enters this branch, but only scenes and teams
            // are added below.
            if (data is Scene || data is Models.Team || data is Models.Package)
            {
                // The bounds test here uses the raw position, without subtracting the scroll
                // offset as onDragOver does.
                Point position = translateDragPosition(getPosition(_packageList));

                if (position.X < _packageList.ActualWidth && position.X > 0 && position.Y < _packageList.ActualHeight && position.Y > 0)
                {
                    //getting scene item
                    var result = VisualTreeHelper.HitTest(_packageList, translateDragPosition(getPosition(_packageList)));
                    var hitObj = result.VisualHit;

                    if (hitObj != null)
                    {
                        //parent being contentpresenter which presents item in items control
                        ContentPresenter itemBeingDraggedOver = null;
                        var possibleParent = hitObj;
                        while (possibleParent != null)
                        {
                            if (possibleParent is ContentPresenter)
                            {
                                itemBeingDraggedOver = possibleParent as ContentPresenter;
                                break;
                            }

                            if (possibleParent == _packageList)
                                break;
                            possibleParent = VisualTreeHelper.GetParent(possibleParent);
                        }

                        try
                        {
                            // An early return here, or for a missing Grid button, also skips the
                            // closing step at the end of the method.
                            if (itemBeingDraggedOver == null)
                                return;

                            //get button within
                            Button button = (VisualTreeHelper.GetChild(itemBeingDraggedOver, 0) as FrameworkElement).FindName("Grid") as Button;

                            if (button == null)
                                return;

                            //get selected packageId
                            Models.Package package = (itemBeingDraggedOver as FrameworkElement).DataContext as Models.Package;

                            //add scene to this package if you can
                            if ((data is Scene) && _viewModel.CanExecuteAddScene(package, (data as Scene)))
                            {
                                // Each add runs only when the view model's matching CanExecute
                                // check allows it for that package.
                                _viewModel.ExecuteAddScene(package, (data as Scene));
                            }

                            if ((data is Models.Team) && _viewModel.CanExecuteAddTeam(package, (data as Models.Team)))
                            {
                                _viewModel.ExecuteAddTeam(package, (data as Models.Team));
                            }

                            //highlight this
                            setPopupOpen(button, true);
                            // The popup opened just above is closed by the step after this block,
                            // so a completed drop leaves it closed.
                            _lastPackageItemDragedOver = button;
                        }
                        catch { }
                    }
                }
                // Reached after a successful drop or a swallowed exception, and closes whichever
                // highlight is recorded.
                if (_lastPackageItemDragedOver != null)
                {
                    setPopupOpen(_lastPackageItemDragedOver, false);
                }
            }
        }

        /// <summary>
        /// Returns the same coordinates unchanged.
        /// </summary>
        private Point translateDragPosition(Point p)
        {
            return new Point(p.X, p.Y);
        }

        private void setPopupOpen(Noesis.Button button, bool isOpen)
        {
            // The popup is looked up by name in the button's scope; a button without one is left
            // alone.
            Popup popup = button.FindName("Popup") as Popup;

            if (popup == null)
                return;

            popup.IsOpen = isOpen;
        }


        private void packageList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_userSettings.ApplicationType != ApplicationType.Coach)
                return;

            if (checkForDragStart(e))
            {
                // Once a drag has started, the press is marked handled so it is not routed any
                // further.
                e.Handled = true;
            }
        }

        private void scenesListbox_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (_userSettings.ApplicationType != ApplicationType.Coach)
                return;

            if (checkForDragStart(e))
            {
                e.Handled = true;
            }
        }

        private bool checkForDragStart(InputEventArgs args)
        {
            // A press counts as a drag start only when it lands inside an element named DragIcon
            // within the list.
            var result = VisualTreeHelper.HitTest(_packageList, args.GetInputPosition(_packageList));
            var hitObj = result.VisualHit as Visual;

            if (hitObj.GetParentByName<FrameworkElement>(_packageList, "DragIcon") != null)
            {
                //get package from datacontext
                var dataContext = (hitObj.GetParentByName<FrameworkElement>(_packageList, "PackageItemContainer").GetParentOfType<ContentPresenter>(_packageList) as FrameworkElement).DataContext;
                // The package comes from the DataContext of the ContentPresenter that holds the
                // item's PackageItemContainer.
                Models.Package package = dataContext as Models.Package;
                var iconData = FindResource("PackageIcon") as Geometry;

                // The drag is given a fully transparent brush, an opaque black brush and the
                // PackageIcon geometry resource.
                Singleton<DragDropManager>.Instance.StartDrag(package, new SolidColorBrush(Noesis.Color.FromArgb(00, 00, 00, 00)), new SolidColorBrush(Noesis.Color.FromArgb(255, 00, 00, 00)), iconData, args);
                // Recorded after the drag starts so that onDragOver can measure movement from this
                // point.
                _mousePosition = args.GetInputPosition(_packageList);
                return true;
            }

            return false;
        }

        private void scenesListbox_TouchUp(object sender, TouchEventArgs e)
        {
            if (_userSettings.ApplicationType != ApplicationType.Coach)
                return;

            // Releases every touch capture held by the list on any touch lift.
            _packageList.ReleaseAllTouchCaptures();
        }

        private void onDragEnd(object sender, Func<UIElement, Point> getPosition)
        {
            // Back to the origin after each drop; the next drag start overwrites it.
            _mousePosition = new Point(0, 0);
        }
    }
}
