/*
 * Shows the coach's article list and lets a Scene be dropped onto an article, which adds it
 * through the view model's AddSceneToArticleCommand. OnInitialized subscribes to the shared
 * DragDropManager singleton for drag start, drag movement and drop, and OnUnloaded removes those
 * subscriptions. Drag start resets a per-drag record of which articles accept the scene; drag
 * movement opens the "Popup" of the allowed article under the pointer; the drop runs the command
 * on that article. Each drag and input handler returns at once unless the application type is
 * Coach. NavigateTo also sets colour resources from the organisation.
 */
using System;
using System.Collections.Generic;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels.Shared;
using Microsoft.Extensions.DependencyInjection;
using NoesisExtensions.Utilities;
using Noesis;
using GALLANIX;
using VisualTreeUtilityMethods = GALLANIX.VisualTreeUtilityMethods;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using OneOf;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Coach
{
    public class ArticleBrowserView : UserControl, INavigationAware
    {
        #region Private Member Variables

        /// <summary>
        /// Read only for ApplicationType; the drag and input handlers do nothing unless it is
        /// Coach.
        /// </summary>
        private readonly IUserSettings _userSettings;
        private readonly ArticleBrowserViewModel _viewModel;

        private ItemsControl _articleList;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// The item button whose popup was last opened during a drag, kept so that popup can be
        /// closed when the pointer moves elsewhere or leaves the list.
        /// </summary>
        private Button _lastPackageItemDragedOver;

        private Action<string, object[]> _requestNavigation;

        /// <summary>
        /// Per-drag record, keyed by article Uid, of whether the dragged scene may be added;
        /// onDragStart replaces it at the start of each drag.
        /// </summary>
        private Dictionary<long, bool> _allowedDragDropForArticle;

        #endregion

        #region Constructor

        public ArticleBrowserView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public ArticleBrowserView(ArticleBrowserViewModel viewModel,
                                  IUserSettings userSettings)
        {
            _viewModel = viewModel;
            _userSettings = userSettings;

            Initialized += OnInitialized;
            Unloaded += OnUnloaded;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, $"Assets/Manager/Views/Coach/ArticleBrowserView.xaml");
        }

        #endregion

        #region Public Methods

        public void OnInitialized(object sender, EventArgs args)
        {
            DataContext = _viewModel;

            _articleList = FindName("ArticleList") as ItemsControl;
            _scrollViewer = FindName("ScrollViewer") as ScrollViewer;

            var backButton = FindName("BackButtonInList") as Button;
            // Lets the view model finish leaving first, then asks for the PackageBrowser view from
            // inside its completion callback.
            backButton.Click += (sender, e) => 
            {
                _viewModel.NavigateFrom(() => {
                    _requestNavigation.Invoke("PackageBrowser", new object[] { });
                });
            };

            // The singleton lives apart from this view, so each subscription made here is removed
            // in OnUnloaded; onDragDrop and onDragEnd both listen to OnDragDrop.
            Singleton<DragDropManager>.Instance.OnDrag += onDragOver;
            Singleton<DragDropManager>.Instance.OnDragStart += onDragStart;
            Singleton<DragDropManager>.Instance.OnDragDrop += onDragDrop;
            Singleton<DragDropManager>.Instance.OnDragDrop += onDragEnd;

            // Touch and mouse presses share one preview handler, so either kind of input can start
            // a drag from a drag icon.
            _articleList.PreviewTouchDown += packageList_PreviewInputDown;
            _articleList.TouchUp += scenesListbox_TouchUp;
            _articleList.PreviewMouseDown += packageList_PreviewInputDown;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Initialized -= OnInitialized;
            Unloaded -= OnUnloaded;

            Singleton<DragDropManager>.Instance.OnDrag -= onDragOver;
            Singleton<DragDropManager>.Instance.OnDragStart -= onDragStart;
            Singleton<DragDropManager>.Instance.OnDragDrop -= onDragDrop;
            Singleton<DragDropManager>.Instance.OnDragDrop -= onDragEnd;
        }

        public void NavigateTo(Action<string, object[]> requestNavigation, params object[] parameters)
        {
            // The view model gets the parameters first, and Organisation is read only after that
            // call.
            _requestNavigation = requestNavigation;
            _viewModel.NavigateTo(requestNavigation, parameters);

            // Without an organisation or either of its two colours, fixed defaults are used: white
            // package brush, transparent background, and the shared TELTALIABlue resource for
            // icons and buttons.
            if(_viewModel.Organisation == null ||
               string.IsNullOrEmpty(_viewModel.Organisation.OrganisationPackageColor) ||
               string.IsNullOrEmpty(_viewModel.Organisation.OrganisationBackgroundColor))
            {
                Resources["PortalPackageColor"] = new SolidColorBrush(ColorFactory.FromRgb(1f,1f,1f));

                // The background is a Color, not a brush, in both branches; here it is fully
                // transparent.
                Resources["PortalBackgroundColor"] = ColorFactory.FromRgba(0f, 0f, 0f, 0f);
                
                // FindResource looks TELTALIABlue up from this view's resources or from those
                // above it.
                Resources["PortalStatusIconColor"] = FindResource("TELTALIABlue");
                Resources["PortalButtonColor"] = FindResource("TELTALIABlue");

                return;
            }
            
            // With both colours present, the package and button brushes use the package colour,
            // the background uses the background colour, and status icons become opaque white.
            Resources["PortalPackageColor"] = new SolidColorBrush(ColorFactory.FromRgb(_viewModel.Organisation.OrganisationPackageColor));

            Resources["PortalBackgroundColor"] = ColorFactory.FromRgb(_viewModel.Organisation.OrganisationBackgroundColor);

            Resources["PortalStatusIconColor"] = new SolidColorBrush(ColorFactory.FromRgba(1f,1f,1f,1f));
            Resources["PortalButtonColor"] = new SolidColorBrush(ColorFactory.FromRgb(_viewModel.Organisation.OrganisationPackageColor));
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

        #region Private Methods

        /// <summary>
        /// The answer is stored through GetOrCreate under the article's Uid; the lambda asks the
        /// command's CanExecute about this scene and this article item.
        /// </summary>
        private bool isDragDropAllowed(ArticleItemViewModel articleItem, Scene scene)
        {
            return _allowedDragDropForArticle.GetOrCreate(articleItem.Article.Uid, () => 
            {
                return articleItem != null &&
                       _viewModel.AddSceneToArticleCommand.CanExecute(new AddSceneToArticleCommandParameter {
                            Scene = scene,
                            ArticleItem = articleItem
                       });
            });
        }

        private void onDragStart(object data)
        {
            if(_userSettings.ApplicationType != ApplicationType.Coach)
            {
                return;
            }
            
            // A new dictionary for each drag means allowances are worked out again for every new
            // drag.
            _allowedDragDropForArticle = new Dictionary<long, bool>();
        }
        
        private void onDragOver(object data, Func<UIElement, Point> getPosition)
        {
            if(_userSettings.ApplicationType != ApplicationType.Coach)
            {
                return;
            }
            
            // Only Scene payloads are handled, and nothing happens while there is no organisation.
            if(!(data is Scene) || _viewModel.Organisation == null)
            {
                return;
            }
            
            // The scroll offset is subtracted only for this bounds test, and the hit test below
            // uses the unadjusted point. Example: a pointer at Y 300 with VerticalOffset 120 is
            // tested as Y 180 against ActualHeight.
            var _relativeWindowPosition = translateDragPosition(getPosition(_articleList)) - new Point{ Y = _scrollViewer.VerticalOffset };
            // The strict comparisons leave out the exact edges; a point outside the list closes
            // any open popup in the else branch.
            if(_relativeWindowPosition.X < _articleList.ActualWidth && _relativeWindowPosition.X > 0 &&
               _relativeWindowPosition.Y < _articleList.ActualHeight && _relativeWindowPosition.Y > 0)
            {
                var point = translateDragPosition(getPosition(_articleList));
                var param = VisualTreeHelper.HitTest(_articleList, point);
                DependencyObject visual = param.VisualHit;
                if(visual != null)
                {
                    ContentPresenter itemAtPosition = null;
                    DependencyObject presenter = visual;
                    // Walks up from the hit element to the first ContentPresenter, which is the
                    // item container that carries the row's DataContext. It stops at the list
                    // itself, so nothing above the list is picked.
                    while(presenter != null) 
                    {
                        if (presenter is ContentPresenter) 
                        {
                            itemAtPosition = presenter as ContentPresenter;
                            break;
                        } 
                        else if (presenter == _articleList) 
                        {
                            break; // Prevent going into list parents (absolute wrong case)
                        }
                        presenter = VisualTreeHelper.GetParent(presenter);
                    }

                    try {
                        // Hovering between items closes the last popup but keeps the reference to
                        // it.
                        if(itemAtPosition == null)
                        {
                            if(_lastPackageItemDragedOver != null)
                            {
                                setPopupOpen(_lastPackageItemDragedOver, false);
                            }
                            
                            return;
                        }

                        // The item's first visual child must be the template root holding a Button
                        // named Grid, which owns the Popup.
                        var child = VisualTreeHelper.GetChild(itemAtPosition, 0) as FrameworkElement;
                        var gridInItem = child.FindName("Grid") as Button;
                        
                        if(gridInItem == null)
                        {
                            setPopupOpen(_lastPackageItemDragedOver, false);
                            _lastPackageItemDragedOver = null;
                            return;
                        }

                        // Items are either articles or article groups. A group (IsT1) never
                        // accepts a scene. A DataContext of any other type makes the cast throw,
                        // and the catch below handles that.
                        var dataContext = (OneOf<ArticleItemViewModel, ArticleGroup>)itemAtPosition.DataContext;
                        if(dataContext.IsT1 || !isDragDropAllowed(dataContext.AsT0, data as Scene))
                        {
                            setPopupOpen(_lastPackageItemDragedOver, false);
                            _lastPackageItemDragedOver = null;
                            return;
                        }
                        
                        // The previous popup is closed before the new one opens, so only one item
                        // shows its popup; hovering the same item closes it and opens it again.
                        if(_lastPackageItemDragedOver != null)
                        {
                            setPopupOpen(_lastPackageItemDragedOver, false);
                        }
                        
                        setPopupOpen(gridInItem, true);
                        _lastPackageItemDragedOver = gridInItem;
                    } catch(Exception e) {
                        if(_lastPackageItemDragedOver != null)
                        {
                            setPopupOpen(_lastPackageItemDragedOver, false);
                        }
                        
                        _lastPackageItemDragedOver = null;
                    }
                }
            }
            else
            {
                if(_lastPackageItemDragedOver != null)
                {
                    setPopupOpen(_lastPackageItemDragedOver, false);
                }
                
                _lastPackageItemDragedOver = null;
            }
        }

        /// <summary>
        /// Repeats the hover lookup at the drop point and runs AddSceneToArticleCommand when the
        /// article allows the scene. Afterwards it closes the last opened popup, except when one of
        /// the early returns inside the try is taken.
        /// </summary>
        private void onDragDrop(object data, Func<UIElement, Point> getPosition)
        {
            if(_userSettings.ApplicationType != ApplicationType.Coach)
            {
                return;
            }
            
            if(!(data is Scene) || _viewModel.Organisation == null)
            {
                return;
            }
            
            // Unlike onDragOver, no scroll offset is subtracted here, so the bounds test uses the
            // raw position.
            var _relativeWindowPosition = translateDragPosition(getPosition(_articleList));

            if(_relativeWindowPosition.X < _articleList.ActualWidth && _relativeWindowPosition.X > 0 &&
               _relativeWindowPosition.Y < _articleList.ActualHeight && _relativeWindowPosition.Y > 0)
            {
                var point = translateDragPosition(getPosition(_articleList));
                var param = VisualTreeHelper.HitTest(_articleList, point);
                DependencyObject visual = param.VisualHit;
                if(visual != null)
                {
                    ContentPresenter itemAtPosition = null;
                    DependencyObject presenter = visual;
                    while(presenter != null) 
                    {
                        if (presenter is ContentPresenter) 
                        {
                            itemAtPosition = presenter as ContentPresenter;
                            break;
                        } 
                        else if (presenter == _articleList) 
                        {
                            break; // Prevent going into list parents (absolute wrong case)
                        }
                        presenter = VisualTreeHelper.GetParent(presenter);
                    }

                    try {
                        if(itemAtPosition == null)
                        {
                            return;
                        }

                        var child = VisualTreeHelper.GetChild(itemAtPosition, 0) as FrameworkElement;
                        var gridInItem = child.FindName("Grid") as Button;
                        
                        if(gridInItem == null)
                        {
                            return;
                        }

                        var dataContext = (OneOf<ArticleItemViewModel, ArticleGroup>)itemAtPosition.DataContext;
                        if(dataContext.IsT1 || !isDragDropAllowed(dataContext.AsT0, data as Scene))
                        {
                            setPopupOpen(_lastPackageItemDragedOver, false);
                            _lastPackageItemDragedOver = null;
                            return;
                        }

                        _viewModel.AddSceneToArticleCommand.Execute(new AddSceneToArticleCommandParameter { 
                            Scene = data as Scene, 
                            ArticleItem = dataContext.AsT0
                        });

                        // The target's popup is recorded as the last one, so the block after the
                        // try closes it again.
                        setPopupOpen(gridInItem, true);
                        _lastPackageItemDragedOver = gridInItem;
                    } catch(Exception e) {
                        // Nothing to do here
                    }
                }
            }

            if(_lastPackageItemDragedOver != null)
            {
                setPopupOpen(_lastPackageItemDragedOver, false);
            }
        }

        /// <summary>
        /// Returns a new point with the same coordinates.
        /// </summary>
        private Point translateDragPosition(Point p)
        {
            return new Point(p.X, p.Y);
        }

        /// <summary>
        /// Looks up an element named Popup through the button; when no Popup is found, nothing
        /// changes.
        /// </summary>
        private void setPopupOpen(Button button, bool isOpen)
        {
            var popup = button.FindName("Popup") as Popup;
            if(popup == null)
            {
                return;
            }

            popup.IsOpen = isOpen;
        }

        private void packageList_PreviewInputDown(object sender, InputEventArgs e)
        {
            if(_userSettings.ApplicationType != ApplicationType.Coach)
            {
                return;
            }
            
            if(checkForDragStart(e))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts a drag only when the press lands on an element named DragIcon inside a row. The
        /// payload is the row's ContentPresenter content cast to Package, and a transparent brush,
        /// a black brush and the PackageIcon geometry go to the drag manager. Returning true lets
        /// the caller mark the event handled, so the press goes no further.
        /// </summary>
        private bool checkForDragStart(InputEventArgs inputEventArgs)
        {
            var point = inputEventArgs.GetInputPosition(_articleList);

            var visual = VisualTreeHelper.HitTest(_articleList, point).VisualHit as Visual;

            var dragIcon = VisualTreeUtilityMethods.GetParentByName<FrameworkElement>(visual, _articleList, "DragIcon");
            if(dragIcon != null)
            {
                var button = VisualTreeUtilityMethods.GetParentByName<FrameworkElement>(visual, _articleList, "Button");
                var package = (VisualTreeUtilityMethods.GetParentOfType<ContentPresenter>(button, _articleList).Content as Package);

                var packageIcon = FindResource("PackageIcon") as Geometry;
                Singleton<DragDropManager>.Instance.StartDrag(
                    package,
                    new SolidColorBrush(Color.FromArgb(0,0,0,0)), 
                    new SolidColorBrush(Color.FromArgb(255,0,0,0)), 
                    packageIcon,
                    inputEventArgs);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Releases every touch capture on the list when a finger lifts, in the Coach application
        /// only.
        /// </summary>
        private void scenesListbox_TouchUp(object sender, TouchEventArgs e)
        {
            if(_userSettings.ApplicationType != ApplicationType.Coach)
            {
                return;
            }
            
            _articleList.ReleaseAllTouchCaptures();
        }

        /// <summary>
        /// Checks only the application type; nothing else happens on drop here.
        /// </summary>
        private void onDragEnd(object sender, Func<UIElement, Point> getPosition)
        {
            if(_userSettings.ApplicationType != ApplicationType.Coach)
            {
                return;
            }
        }

        #endregion
    }
}
