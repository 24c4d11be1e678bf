/*
 * Runs the coach's file-browser screen on top of FileBrowserViewModel. Once the XAML is loaded it
 * wires named elements to handlers, forwards navigation to the view model, and slides a filter
 * panel, a scene list and a details panel in and out with animations built in code. The entry and
 * exit animations are chosen from two facts: whether any of the three file-type checks is on, and
 * whether a scene is selected. Selecting a scene stretches the list beside the details view, and
 * the back button reverses that. Outside Player applications, dragging an already-selected list
 * item hands its Scene to DragDropManager, and the header buttons cycle the view model's sort
 * order.
 */
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using Noesis;
using NoesisExtensions;
using NoesisExtensions.Utilities;
using System.ComponentModel;
using System;
using TELTALIA.ViewModels.Shared;
using TELTALIA.Models;

namespace TELTALIA.Views.Coach
{
    /// <summary>
    /// NavigateFrom does not finish synchronously. The callback it receives is stored and invoked
    /// from the OnComplete of whichever hide animation runs.
    /// </summary>
    public class FileBrowserView : UserControl, INavigationAware
    {   
        /// <summary>
        /// Leaves every injected field null and neither loads the XAML nor hooks Initialized, so
        /// nothing is wired unless OnInitialized is called some other way.
        /// </summary>
        public FileBrowserView(){}

        /// <summary>
        /// Tells Microsoft.Extensions.DependencyInjection's ActivatorUtilities to prefer this
        /// constructor over the parameterless one.
        /// </summary>
        [Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
        public FileBrowserView(
            FileBrowserViewModel viewModel,
            IUserSettings userSettings,
            IWindowContentPresenter windowContentPresenter,
            IView<EditLevelsWindow> editLevelsWindow,
            IView<EditTagsWindow> editTagsWindow,
            IView<ShareWindow> shareWindow
            )
        {
            _viewModel = viewModel;
            _userSettings = userSettings;
            _widowContentPresenter = windowContentPresenter;
            _editLevelsWindow = editLevelsWindow;
            _editTagsWindow = editTagsWindow;
            _shareWindow = shareWindow;
            // Subscribed before the XAML is loaded so the handler is attached if loading raises
            // Initialized; OnInitialized needs the named elements, which exist only after the
            // load.
            Initialized += OnInitialized;
            InitializeComponent();
        }
                
        /// <summary>
        /// Loads the markup at this asset path into this instance, creating the elements that
        /// FindName looks up later.
        /// </summary>
        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/FileBrowserView.xaml");
        }

        /// <summary>
        /// Uses `as` casts, so a missing or retyped XAML element leaves its field null, and the
        /// event subscriptions below then throw on it.
        /// </summary>
        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            // Both handlers receive every PropertyChanged from the view model and filter by
            // property name themselves.
            _viewModel.PropertyChanged += onSortingPropertyChange;
            _viewModel.PropertyChanged += fileTypeCheckedChanged;
            _containerColumn0 = FindName("ContainerColumn0") as Grid; _containerColumn1 = FindName("ContainerColumn1") as Grid; _containerColumn2 = FindName("ContainerColumn2") as Grid; _containerColumn3 = FindName("ContainerColumn3") as Grid;
            _backButtonContainer = FindName("BackButtonContainer") as Grid;
            _filter = FindName("Filter") as Grid; _scenesList = FindName("ScenesList") as Grid; _detailsView = FindName("DetailsView") as Grid;
            _nameHeader = FindName("NameHeader") as Button; _ratingsHeader = FindName("RatingsHeader") as Button; _playersHeader = FindName("PlayersHeader") as Button;
            _nameHeaderText = FindName("NameHeaderText") as TextBlock; _playersHeaderText = FindName("PlayersHeaderText") as TextBlock; _fitnessHeaderText = FindName("FitnessHeaderText") as Run; _technicsHeaderText = FindName("TechnicsHeaderText") as Run; _tacticsHeaderText = FindName("TacticsHeaderText") as Run; _funHeaderText = FindName("FunHeaderText") as Run;
            _flagExpander = FindName("FlagExpander") as Expander; _tagExpander = FindName("TagExpander") as Expander; _levelExpander = FindName("LevelExpander") as Expander;
            _attributesContainer = FindName("AttributesContainer") as FrameworkElement;
            _overlay = FindName("Overlay") as Border; _scenesListbox = FindName("ScenesListbox") as ListBox; _backButton = FindName("BackButton") as Button;

            // The three header buttons share one handler, which tells them apart by comparing the
            // sender with the stored fields.
            _nameHeader.Click += onSortingPropertyChangeInView; _ratingsHeader.Click += onSortingPropertyChangeInView; _playersHeader.Click += onSortingPropertyChangeInView;
            _scenesListbox.SelectionChanged += onSelectScene; 
            _backButton.Click += onBackButton;
            // A shared handler keeps at most one of the three expanders open.
            _flagExpander.Expanded += expanderExpanedeHandler; _tagExpander.Expanded += expanderExpanedeHandler; _levelExpander.Expanded += expanderExpanedeHandler;

            // Hooked on the whole control rather than the list box. Because the down and up events
            // are Preview events, they tunnel here before the ListBox sees them, so a press can be
            // marked handled before the ListBox reacts to it.
            TouchMove += scenesListbox_InputMove; PreviewTouchDown += scenesListbox_PreviewInputDown; PreviewTouchUp += scenesListbox_InputUp;
            MouseMove += scenesListbox_InputMove; PreviewMouseDown += scenesListbox_PreviewInputDown; PreviewMouseUp += scenesListbox_InputUp;

            // DragDropManager.Instance is a shared instance, so this handler is called for drag
            // ends started anywhere, not only from this list.
            DragDropManager.Instance.OnDragDrop += onDragEnd;
        }

        public void NavigateTo(Action<string, object[]> navigateAway,  params object[] parameters)
        {           
            // Stored for navigationRequest, which forwards any view name it does not open itself.
            _navigateAway = navigateAway;
            // Raised while the view model navigates and the layout is reset, and read by the
            // queued decision in onSelectScene so selection changes here do not trigger the
            // stretch animation.
            _ignoreOtherAnimations = true;            
            // The view model routes its own navigation requests through navigationRequest.
            _viewModel.NavigateTo(navigationRequest, parameters);
            // A reset closes all expanders, hides the list and details, and puts the list back at
            // column 2 with span 2. That is the same home position the un-stretch animation
            // restores.
            if (FileBrowserViewModel.HasResetParameter(parameters))
            {
                _levelExpander.IsExpanded = false; _tagExpander.IsExpanded = false; _flagExpander.IsExpanded = false;
                _listIsVisible = false;
                _detailsView.Visibility = Visibility.Collapsed; _scenesList.Visibility = Visibility.Hidden;
                Grid.SetColumn(_scenesList, 2); Grid.SetColumnSpan(_scenesList, 2);
            }

            _ignoreOtherAnimations = false;

            // With no file type checked only the filter slides in. With a type checked and no
            // selection, the filter and list come in. With a selected scene, the stretched details
            // layout is rebuilt. NavigateFrom mirrors this choice.
            if (!_viewModel.AnimationChecked && !_viewModel.PictureChecked && !_viewModel.VideoChecked)
            {
                RunShowAnimation();
            }
            else
            {
                if (_viewModel.SelectedScene == null)
                {
                    RunShowWithListAnimation();
                }
                else
                {
                    RunShowWithDetailsAnimation();
                }
            }
            // Brings the header font weights in line with ListSorting even if no PropertyChanged
            // for it arrived during this navigation.
            updateSorting();
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Approves leaving immediately, with no confirmation step.
            navigateFrom();
        }
        public void NavigateFrom(Action navigationEnded)
        {
            _navigationEnded = navigationEnded;
            _viewModel.NavigateFrom(null);
            // Each of the three hide animations invokes _navigationEnded from its OnComplete, so
            // the navigator is told only after the slide-out finishes.
            if (!_viewModel.AnimationChecked && !_viewModel.PictureChecked && !_viewModel.VideoChecked)
            {
                RunHideAnimation();
            }
            else
            {
                if (_viewModel.SelectedScene == null)
                {
                    RunHideWithListAnimation();
                }
                else
                {
                    RunHideWithDetailsAnimation();
                }
            }
        }

        /// <summary>
        /// "EditLevels", "EditTags" and "Share" open a window in the content presenter instead of
        /// leaving this view. Any other name goes to the host's callback stored in NavigateTo, with
        /// args unchanged. viewName must be non-null, because Equals is called on it.
        /// </summary>
        private void navigationRequest(string viewName, object[] args)
        {
            if (viewName.Equals("EditLevels"))
            {
                var view = _editLevelsWindow.Create();
                _widowContentPresenter.Open(view);
                // The window's navigate-away callback ignores where it was asked to go. It
                // refreshes the view model's attributes, since levels may have been edited, and
                // then closes the window.
                view.NavigateTo((viewName2, args2) =>
                {
                    _viewModel.RefreshAttributesCommand.Execute(null);
                    _widowContentPresenter.Close();
                }, args);
            }
            else if (viewName.Equals("EditTags"))
            {
                var view = _editTagsWindow.Create();
                _widowContentPresenter.Open(view);
                view.NavigateTo((viewName2, args2) =>
                {
                    _viewModel.RefreshAttributesCommand.Execute(null);
                    _widowContentPresenter.Close();
                }, args);
            }
            else if (viewName.Equals("Share"))
            {
                var view = _shareWindow.Create();
                _widowContentPresenter.Open(view);
                // Share changes no attributes, so its callback only closes the window.
                view.NavigateTo((viewName2, args2) =>
                {
                    _widowContentPresenter.Close();
                }, args);
            }
            else
            {
                _navigateAway(viewName, args);
            }
        }

        /// <summary>
        /// Coalesces bursts of SelectionChanged events into one decision by keeping a net count of
        /// added minus removed items until the queued task runs. Selecting from nothing gives +1
        /// and stretches. Switching from one scene to another gives +1 -1 = 0 and does not stretch
        /// again. Clearing the selection gives -1 and does nothing.
        /// </summary>
        private void onSelectScene(object sender, SelectionChangedEventArgs args)
        {
            addedItemsTotalCount += args.AddedItems.Count - args.RemovedItems.Count;
            // Only the first event of a burst queues a task; later events only adjust the count.
            if (!scheduledRunAnimationDecision)
            {
                scheduledRunAnimationDecision = true;
                MainThreadTaskScheduler.ScheduleTask(() =>
                {
                    if (addedItemsTotalCount > 0 && !_ignoreOtherAnimations)
                    {
                        RunListStretchAnimation();
                    }
                    // Resetting both values lets the next selection change queue a fresh decision.
                    scheduledRunAnimationDecision = false;
                    addedItemsTotalCount = 0;
                }, 1);
            }
        }
        private void onBackButton(object sender, RoutedEventArgs args)
        {
            // Clears the selection in the view model and then runs the reverse of the stretch
            // animation.
            _viewModel.SelectedScene = null;
            RunListUntretchAnimation();
        }

        private void expanderExpanedeHandler(object sender, RoutedEventArgs args)
        {
            // Setting IsExpanded to false raises Collapsed, not Expanded, so closing the other two
            // expanders does not call this handler again.
            var expander = sender as Expander;
            if ((sender as Expander) == _flagExpander)
            {
                _tagExpander.IsExpanded = false;
                _levelExpander.IsExpanded = false;
            }
            if (expander == _levelExpander)
            {
                _tagExpander.IsExpanded = false;
                _flagExpander.IsExpanded = false;
            }
            if (expander == _tagExpander)
            {
                _flagExpander.IsExpanded = false;
                _levelExpander.IsExpanded = false;
            }
        }

        private void fileTypeCheckedChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.Equals("AnimationChecked") || args.PropertyName.Equals("PictureChecked") || args.PropertyName.Equals("VideoChecked"))
            {
                // _listIsVisible makes the list animate only when the state crosses between "none
                // checked" and "at least one checked". For example, checking Picture while
                // Animation is already on runs nothing.
                if (!_listIsVisible)
                {
                    if (_viewModel.AnimationChecked || _viewModel.PictureChecked || _viewModel.VideoChecked)
                    {
                        _listIsVisible = true;
                        RunShowListAnimation();
                    }
                }
                else
                {
                    if (!_viewModel.AnimationChecked && !_viewModel.PictureChecked && !_viewModel.VideoChecked)
                    {
                        _listIsVisible = false;
                        RunHideListAnimation();
                    }
                }
            }
        }
        /// <summary>
        /// while List is stretched to the right when scene is selected, this is used to enable dragging the scene to the monitors.
        /// This works by initiating a drag n drop procedure when scene is selected and the list is moving is detected.
        /// </summary>
        private Point? _inputPositionOnInputDown;
        private void scenesListbox_PreviewInputDown(object sender, InputEventArgs e)
        {
            // In Player applications scene dragging is turned off entirely, and the same check
            // opens each input handler below.
            if (_userSettings.ApplicationType == ApplicationType.Player)
            {
                return;
            }
            var listBoxItem = Noesis.VisualTreeHelper.HitTest(_scenesListbox, e.GetInputPosition(_scenesListbox)).VisualHit.GetParentOfType<ListBoxItem>();
            if (listBoxItem == null)return;
            // Only a press on an already-selected item arms a drag. Presses elsewhere fall through
            // to the ListBox for normal selection and scrolling.
            if (!listBoxItem.IsSelected) return;

            if (e.IsTouchInput())
            {
                // Captures the touch on this control so moves keep arriving after the finger
                // leaves the item.
                CaptureTouch((e as TouchEventArgs).TouchDevice);
            }
            _inputPositionOnInputDown = e.GetInputPosition(_scenesListbox);
            // Marking the press handled keeps it from reaching the ListBox.
            e.Handled = true;
        }
        private void scenesListbox_InputUp(object sender, InputEventArgs e)
        {
            if (_userSettings.ApplicationType == ApplicationType.Player)
            {
                return;
            }
            // Disarms any pending drag and restores vertical-first panning, undoing the Both set
            // when a drag starts.
            ReleaseAllTouchCaptures();
            _inputPositionOnInputDown = null;
            _scenesListbox.GetChildOfType<ScrollViewer>().PanningMode = PanningMode.VerticalFirst;
        }
        private void scenesListbox_InputMove(object sender, InputEventArgs args)
        {
            if (_userSettings.ApplicationType == ApplicationType.Player)
            {
                return;
            }
            if (!_inputPositionOnInputDown.HasValue)
            {
                return;
            }

            // Ignores movement within 6 units of the press point. For example, a press at (10,10)
            // and a move to (14,14) is about 5.66 away and is ignored, while a move to (15,14) is
            // about 6.40 away and starts the drag.
            if (Norm(_inputPositionOnInputDown.Value, args.GetInputPosition(_scenesListbox)) <= 6f)
            {
                return;
            }

            // Hit-tests at the current pointer position, so the item under the pointer now is the
            // one dragged.
            var listBoxItem = Noesis.VisualTreeHelper.HitTest(_scenesListbox, args.GetInputPosition(_scenesListbox)).VisualHit.GetParentOfType<ListBoxItem>();
            if (listBoxItem == null)
            {
                return;
            }
            // Disarms immediately so one press starts at most one drag.
            _inputPositionOnInputDown = null;
            // Is null if the item's content is not a Scene.
            Scene selectedScene = listBoxItem.Content as Scene;
            Geometry geometry = FindResource("AnimationsIcon") as Geometry;
            _scenesListbox.GetChildOfType<ScrollViewer>().PanningMode = PanningMode.Both;

            // Passes a fully transparent white brush, an opaque white brush and the AnimationsIcon
            // geometry along with the event that triggered the drag.
            DragDropManager.Instance.StartDrag(selectedScene, new SolidColorBrush(Color.FromArgb(0, byte.MaxValue, byte.MaxValue, byte.MaxValue)), new SolidColorBrush(Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue)), geometry, args);
            // The overlay stays visible until onDragEnd sees a Scene drag end.
            _overlay.Visibility = Visibility.Visible;
        }

        private void onDragEnd(object sender, Func<UIElement, Point> getPosition)
        {
            if (_userSettings.ApplicationType == ApplicationType.Player)
            {
                return;
            }
            // Drag ends whose sender is not a Scene leave the overlay as it is.
            if (sender is Scene _)
            {
                _overlay.Visibility = Visibility.Collapsed;
            }
        }

        private void onSortingPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // Shares PropertyChanged with fileTypeCheckedChanged, so every other property name is
            // ignored here.
            if (!e.PropertyName.Equals("ListSorting"))
            {
                return;
            }
            updateSorting();
        }
        /// <summary>
        /// Only writes ListSorting. The bold header is updated by onSortingPropertyChange when the
        /// view model reports the change.
        /// </summary>
        private void onSortingPropertyChangeInView(object sender, RoutedEventArgs args)
        {
            var button = sender as Button;
            if ((sender as Button) == _nameHeader)
            {
                // The name header always selects NameAscending, so clicking it again keeps the
                // same order.
                _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.NameAscending;
            }
            // Cycles Offensive, Defensive, Goalie and back to Offensive. Any other current
            // sorting, including name or ascending variants, restarts at OffensiveDescending.
            if (button == _playersHeader)
            {
                if (_viewModel.ListSorting == FileBrowserViewModel.SceneSorting.OffensiveDescending)
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.DefensiveDescending;
                }
                else if (_viewModel.ListSorting == FileBrowserViewModel.SceneSorting.DefensiveDescending)
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.GoalieDescending;
                }
                else
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.OffensiveDescending;
                }
            }
            // Cycles Fitness, Technics, Tactics, Fun and back to Fitness. Any value outside that
            // cycle restarts at FitnessDescending.
            if (button == _ratingsHeader)
            {
                if (_viewModel.ListSorting == FileBrowserViewModel.SceneSorting.FitnessDescending)
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.TechnicsDescending;
                }
                else if (_viewModel.ListSorting == FileBrowserViewModel.SceneSorting.TechnicsDescending)
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.TacticsDescending;
                }
                else if (_viewModel.ListSorting == FileBrowserViewModel.SceneSorting.TacticsDescending)
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.FunDescending;
                }
                else
                {
                    _viewModel.ListSorting = FileBrowserViewModel.SceneSorting.FitnessDescending;
                }
            }
        }

        private void updateSorting()
        {
            // Every header is reset to normal first, so at most one header ends up bold.
            _fitnessHeaderText.FontWeight = FontWeight.Normal;
            _technicsHeaderText.FontWeight = FontWeight.Normal;
            _tacticsHeaderText.FontWeight = FontWeight.Normal;
            _funHeaderText.FontWeight = FontWeight.Normal;
            _nameHeaderText.FontWeight = FontWeight.Normal;
            _playersHeaderText.FontWeight = FontWeight.Normal;
            // Both directions of a sort key bold the same header. Values not listed fall to the
            // default branch and leave every header normal.
            switch (_viewModel.ListSorting)
            {
                case FileBrowserViewModel.SceneSorting.NameDescending:
                    _nameHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.NameAscending:
                    _nameHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.GoalieDescending:
                    _playersHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.GoalieAscending:
                    _playersHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.DefensiveDescending:
                    _playersHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.DefensiveAscending:
                    _playersHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.OffensiveDescending:
                    _playersHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.OffensiveAscending:
                    _playersHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.FitnessDescending:
                    _fitnessHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.FitnessAscending:
                    _fitnessHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.TechnicsAscending:
                    _technicsHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.TechnicsDescending:
                    _technicsHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.TacticsAscending:
                    _tacticsHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.TacticsDescending:
                    _tacticsHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.FunAscending:
                    _funHeaderText.FontWeight = FontWeight.Bold;
                    break;
                case FileBrowserViewModel.SceneSorting.FunDescending:
                    _funHeaderText.FontWeight = FontWeight.Bold;
                    break;
                default:
                    break;
            }
        }
                
        /// <summary>
        /// Euclidean distance between the two points, used for the drag threshold.
        /// </summary>
        private float Norm(Noesis.Point p1, Noesis.Point p2)
        {
            return UnityEngine.Mathf.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }

        #region animations
        /// <summary>
        /// Captures the mouse for the transition and releases it in the final OnComplete.
        /// </summary>
        private void RunListStretchAnimation()
        {
            _filter.Visibility = Visibility.Hidden;
            _detailsView.Visibility = Visibility.Visible;
            _backButtonContainer.Visibility = Visibility.Visible;
            CaptureMouse();

            // The list is anchored left while its width and offset animate. Its column and
            // alignment are fixed only after the motion ends.
            _scenesList.HorizontalAlignment = HorizontalAlignment.Left;
            //size
            new DoubleAnimation().SetupTimeline(0, 200, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(_scenesList.ActualWidth, _containerColumn1.ActualWidth + _containerColumn2.ActualWidth - _sceneListMargin)
                .RunOn(_scenesList, FrameworkElement.WidthProperty);
            //moves list back into its typical container
            new DoubleAnimation().SetupTimeline(0, 200, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_containerColumn1.ActualWidth)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty);

            // The back button starts one own width to the left and slides to 0.
            _backButtonContainer.RenderTransform = new TranslateTransform() { X = -_backButtonContainer.ActualWidth, Y = 0f };
            new DoubleAnimation().SetupTimeline(0, 200, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f)
                .RunOn(_backButtonContainer.RenderTransform, TranslateTransform.XProperty);

            // The last animation, on the filter's offset, runs longest, so its OnComplete swaps
            // the translated layout for a real one. For example, with column 1 at 300 and column 2
            // at 500, the list grows to 760 wide and shifts -300. It then sits in column 1 with
            // offset 0, and its width is handed back to layout by setting it to NaN.
            new DoubleAnimation().SetupTimeline(200, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_containerColumn1.ActualWidth).OnComplete((sender, args) =>
            {
                _filter.Visibility = Visibility.Hidden;
                _scenesList.RenderTransform = new TranslateTransform()
                {
                    X = 0,
                    Y = 0,
                };
                Grid.SetColumn(_scenesList, 1);
                new DoubleAnimation().SetupValues(float.NaN).RunOn(_scenesList, FrameworkElement.WidthProperty);
                _scenesList.HorizontalAlignment = HorizontalAlignment.Stretch;
                ReleaseMouseCapture();
            }).RunOn(_filter.RenderTransform, TranslateTransform.XProperty);
        }

        /// <summary>
        /// Reverse of RunListStretchAnimation. For example, with column 1 at 300, the list shifts
        /// +300 and spans three columns while its width moves toward column 2 plus column 3 minus
        /// the margin.
        /// </summary>
        private void RunListUntretchAnimation()
        {
            CaptureMouse();
            _detailsView.Visibility = Visibility.Hidden;

            new DoubleAnimation().SetupTimeline(100, 200, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(_containerColumn1.ActualWidth)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty);

            _filter.Visibility = Visibility.Visible;
            new DoubleAnimation().SetupTimeline(0, 200, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f)
                .RunOn(_filter.RenderTransform, TranslateTransform.XProperty);
            _scenesList.HorizontalAlignment = HorizontalAlignment.Left;
            // The span is widened before the width grows so the list is not clipped to one column
            // during the motion.
            Grid.SetColumnSpan(_scenesList,3);
            new DoubleAnimation().SetupTimeline(100, 300, new CubicEase() { EasingMode = EasingMode.EaseOut }).SetupValues(_scenesList.ActualWidth, _containerColumn2.ActualWidth + _containerColumn3.ActualWidth - _sceneListMargin)
                .RunOn(_scenesList, FrameworkElement.WidthProperty).OnComplete(() =>
            {
                // When the motion ends, the back button is hidden and the list returns to column
                // 2, span 2, offset 0 and auto width. This is the same home position that the
                // reset in NavigateTo sets.
                _backButtonContainer.Visibility = Visibility.Hidden;

                _scenesList.RenderTransform = new TranslateTransform()
                {
                    X = 0,
                    Y = 0,
                };
                Grid.SetColumn(_scenesList, 2);
                Grid.SetColumnSpan(_scenesList, 2);
                new DoubleAnimation().SetupValues(float.NaN).RunOn(_scenesList, FrameworkElement.WidthProperty);
                _scenesList.HorizontalAlignment = HorizontalAlignment.Stretch;
                ReleaseMouseCapture();
            });

        }


        /// <summary>
        /// Slides only the filter back to offset 0; the list stays as it is.
        /// </summary>
        private void RunShowAnimation()
        {
            _filter.Visibility = Visibility.Visible;
            new DoubleAnimation().SetupTimeline(100, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f)
                .RunOn(_filter.RenderTransform, TranslateTransform.XProperty);
        }

        private void RunHideAnimation()
        {
            // Slides the filter from 0 to minus its own width, then hides the filter and list and
            // signals that navigation has ended.
            new DoubleAnimation().SetupTimeline(100, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f, -_filter.ActualWidth)
                .RunOn(_filter.RenderTransform, TranslateTransform.XProperty).OnComplete((sender, e) =>
            {
                _filter.Visibility = Visibility.Hidden;
                _scenesList.Visibility = Visibility.Hidden;
                _navigationEnded();
            });
        }
        /// <summary>
        /// The list is made visible first, because its ActualWidth is read as the off-screen start.
        /// </summary>
        private void RunShowListAnimation()
        {
            _scenesList.Visibility = Visibility.Visible;
            new DoubleAnimation().SetupTimeline(0, 700, new QuinticEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_scenesList.ActualWidth, 0f)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty);
        }

        private void RunHideListAnimation()
        {
            // Slides the list out by its own width and then hides it. It does not touch
            // _navigationEnded, because it is used for file-type changes, not navigation.
            new DoubleAnimation().SetupTimeline(200, 900, new QuinticEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_scenesList.ActualWidth)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty).OnComplete((sender, e) =>
            {
                _scenesList.Visibility = Visibility.Hidden;
            });
        }

        private void RunHideWithListAnimation()
        {
            // Exit for the list layout. The filter slides out by its width, the list is pushed
            // left by a sum of container column widths, and the list's completion ends navigation.
            new DoubleAnimation().SetupTimeline(200, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_filter.ActualWidth)
                .RunOn(_filter.RenderTransform, TranslateTransform.XProperty);

            new DoubleAnimation().SetupTimeline(0, 700, new QuinticEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_containerColumn0.ActualWidth - _containerColumn1.ActualWidth - _containerColumn2.ActualWidth - _containerColumn2.ActualWidth)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty)
                .OnComplete(_navigationEnded);
        }

        private void RunShowWithListAnimation()
        {
            _filter.Visibility = Visibility.Visible;
            new DoubleAnimation().SetupTimeline(0, 300, new PowerEase() { EasingMode = EasingMode.EaseOut })
                .RunOn(_filter.RenderTransform, TranslateTransform.XProperty);
            // When the list reaches offset 0, its column and span are set to the home position.
            new DoubleAnimation().SetupTimeline(200, 900, new QuinticEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty)
                .OnComplete(() =>
                {
                    Grid.SetColumn(_scenesList, 2);
                    Grid.SetColumnSpan(_scenesList, 2);
                });
        }

        /// <summary>
        /// Rebuilds the stretched details layout directly on entry, without first showing the
        /// normal list.
        /// </summary>
        private void RunShowWithDetailsAnimation()
        {
            _filter.Visibility = Visibility.Hidden;
            _detailsView.Visibility = Visibility.Visible;
            _backButtonContainer.Visibility = Visibility.Visible;
            _scenesList.HorizontalAlignment = HorizontalAlignment.Left;

            //size
            new DoubleAnimation().SetupTimeline(200, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(_containerColumn1.ActualWidth + _containerColumn2.ActualWidth)
                .RunOn(_scenesList, FrameworkElement.WidthProperty);

            //moves list back into its typical container
            new DoubleAnimation().SetupTimeline(200, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty).OnComplete(() =>
             {
                // Once the slide finishes, the list is placed at column 1 with span 2 and
                // stretched.
                Grid.SetColumn(_scenesList, 1);
                Grid.SetColumnSpan(_scenesList, 2);
                _scenesList.HorizontalAlignment = HorizontalAlignment.Stretch;
            });

            _backButtonContainer.RenderTransform = new TranslateTransform() { X = -_backButtonContainer.ActualWidth, Y = 0f };
            new DoubleAnimation().SetupTimeline(0, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(0f)
                .RunOn(_backButtonContainer.RenderTransform, TranslateTransform.XProperty);
        }

        private void RunHideWithDetailsAnimation()
        {
            // Exit for the details layout. Only the list's slide completion signals the end; the
            // back button's animation has no callback.
            new DoubleAnimation().SetupTimeline(200, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_containerColumn0.ActualWidth - _containerColumn1.ActualWidth - _containerColumn2.ActualWidth)
                .RunOn(_backButtonContainer.RenderTransform, TranslateTransform.XProperty);

            new DoubleAnimation().SetupTimeline(0, 300, new PowerEase() { EasingMode = EasingMode.EaseOut }).SetupValues(-_scenesList.ActualWidth)
                .RunOn(_scenesList.RenderTransform, TranslateTransform.XProperty)
                .OnComplete(_navigationEnded);
        }
        #endregion

        /// <summary>
        /// Subtracted from the target width in the stretch and un-stretch animations.
        /// </summary>
        private static float _sceneListMargin = 40f;
        private readonly GALLANIX.UI.UserControls.IWindowContentPresenter _widowContentPresenter;
        private readonly FileBrowserViewModel _viewModel;
        private readonly IView<EditLevelsWindow> _editLevelsWindow;
        private readonly IView<EditTagsWindow> _editTagsWindow;
        private readonly IView<ShareWindow> _shareWindow;
        private readonly IUserSettings _userSettings;
        private Button _nameHeader;
        private Button _playersHeader;
        private Button _ratingsHeader;
        private Grid _containerColumn0;
        private Grid _containerColumn1;
        private Grid _containerColumn2;
        private Grid _containerColumn3;
        private Grid _backButtonContainer;
        private Grid _filter;
        private Grid _scenesList;
        private Grid _detailsView;
        private TextBlock _nameHeaderText;
        private TextBlock _playersHeaderText;
        private Run _fitnessHeaderText;
        private Run _technicsHeaderText;
        private Run _tacticsHeaderText;
        private Run _funHeaderText;
        private Expander _flagExpander;
        private Expander _levelExpander;
        private Expander _tagExpander;
        private FrameworkElement _attributesContainer;
        private Border _overlay;
        private ListBox _scenesListbox;
        private Button _backButton;
        

        /// <summary>
        /// True only during NavigateTo's view-model and reset steps.
        /// </summary>
        private bool _ignoreOtherAnimations;
        private Action<string, object[]> _navigateAway;
        /// <summary>
        /// Set by NavigateFrom and invoked by whichever hide animation it starts.
        /// </summary>
        private Action _navigationEnded;
        /// <summary>
        /// True while a selection decision is queued and not yet run.
        /// </summary>
        private bool scheduledRunAnimationDecision = false;
        /// <summary>
        /// Net added minus removed items since the queued decision was scheduled.
        /// </summary>
        private int addedItemsTotalCount = 0;
        /// <summary>
        /// Whether the list was last shown or hidden by fileTypeCheckedChanged. NavigateTo sets it
        /// to false on a reset.
        /// </summary>
        private bool _listIsVisible;
    }
}
