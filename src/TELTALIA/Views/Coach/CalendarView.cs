/*
 * Calendar screen that binds to CalendarViewModel and moves packages and notes by drag and drop.
 * It keeps the month and selected-day headers in step with the view model's property changes.
 * While the view is navigated to, it listens to DragDropManager. onDrag snaps a time marker
 * (PositionStoper) over a day canvas and stores the chosen time in _lastSelectedDateTimeInCanvas,
 * and onDragDrop reads that time back to place the dropped item. A drop on a day cell keeps the
 * item's time of day and changes only its date. Drags start from mouse or touch movement in the
 * container once the pointer passes a small threshold.
 */
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using Noesis;
using NoesisExtensions.Utilities;
using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using EventArgs = Noesis.EventArgs;

namespace TELTALIA.Views.Coach
{
    public class CalendarView : NoesisUserControl, INavigationAware
    {
        /// <summary>
        /// Injected dependencies; the parameterless constructor leaves all of them null.
        /// </summary>
        private readonly CalendarViewModel _viewModel;
        private readonly IWindowContentPresenter _widowContentPresenter;
        private readonly Localizator _localizator;
        private readonly IUserSettings _userSettings;
        private readonly IView<EditNoteWindow> _editNoteWindow;

        private Storyboard _showAnimation;

        private Grid _container;
        private Grid _positionStoper;

        private TextBlock _currentMonthTextBlock;
        private TextBlock _selectedDateTextBlock;

        /// <summary>
        /// Written only by setPositionStoperInCanvas while a drag hovers a DayCanvas, and read on
        /// drop. If the pointer never hovered a canvas, it keeps default(DateTime), whose hour 0
        /// fails isValidDateTime, so a canvas drop does nothing.
        /// </summary>
        private DateTime _lastSelectedDateTimeInCanvas;

        private Action<string, object[]> _navigateAway;

        /// <summary>
        /// Vertical layout of a day canvas: 20 rows of 26 units each, 520 in all.
        /// getTimeSpanBasedOnPosition adds a 4:00 offset, so the rows cover 04:00 to 24:00.
        /// </summary>
        private readonly float _hourHeight = 26f;
        private readonly int _hoursPerDay = 20;

        /// <summary>
        /// Set when a touch lands on a draggable item, so that container_MouseMove ignores mouse
        /// events during that touch gesture.
        /// </summary>
        private bool _useTouch = false;
        /// <summary>
        /// Anchor point of the current gesture; (0,0) means no anchor, and the next move sets one.
        /// </summary>
        private Point __mousePosition;
        /// <summary>
        /// Presenter of the item being dragged, so onDragDrop can show it again when the drop is
        /// not applied.
        /// </summary>
        private ContentPresenter _dragedContentPresenter;

        public CalendarView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public CalendarView(CalendarViewModel viewModel, IWindowContentPresenter widowContentPresenter, Localizator localizator, IUserSettings userSettings, IView<EditNoteWindow> editNoteWindow)
        {
            _viewModel = viewModel;
            _widowContentPresenter = widowContentPresenter;
            _localizator = localizator;
            _userSettings = userSettings;
            _editNoteWindow = editNoteWindow;

            // Loads the XAML; OnInitialized then looks up the named elements it defines.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/CalendarView.xaml");
        }

        /// <summary>
        /// The lookups use "as", so a name missing from the XAML leaves a null field and the event
        /// wiring below throws.
        /// </summary>
        protected override void OnInitialized(object sender, EventArgs args)
        {
            DataContext = _viewModel;

            _showAnimation = this.FindResourceInChildren<Storyboard>("ShowAnimation");

            _currentMonthTextBlock = FindName("CurrentMonthTextBlock") as TextBlock;
            _selectedDateTextBlock = FindName("SelectedDateTextBlock") as TextBlock;
            _container = FindName("Container") as Grid;
            _positionStoper = FindName("PositionStoper") as Grid;

            _container.TouchMove += container_TouchMove;
            _container.PreviewTouchDown += container_PreviewTouchDown;
            _container.TouchUp += container_TouchUp;
            _container.PreviewMouseMove += container_MouseMove;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
        }

        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _showAnimation.Begin();

            _navigateAway = navigateAway;

            // The view model gets navigationRequest rather than the caller's callback, so
            // "EditCalendarEvent" is handled here and everything else is passed on.
            _viewModel.NavigateTo(navigationRequest, parameters);

            updateCurrnetMonthText();
            updateSelectedDayText();

            // These subscriptions are added on every call and removed in NavigateFrom, so
            // NavigateTo and NavigateFrom must be paired, or the handlers run more than once.
            DragDropManager.Instance.OnDragDrop += onDragDrop;
            DragDropManager.Instance.OnDrag += onDrag;
            DragDropManager.Instance.RegisterType(this, typeof(Package));
            _viewModel.PropertyChanged += onViewModelPropertyChange;
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            // Nothing blocks leaving this view; the callback runs at once.
            navigateFrom.Invoke();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            DragDropManager.Instance.OnDragDrop -= onDragDrop;
            DragDropManager.Instance.OnDrag -= onDrag;
            DragDropManager.Instance.UnregisterType(this, typeof(Package));
            _viewModel.PropertyChanged -= onViewModelPropertyChange;

            _viewModel.NavigateFrom(navigationEnded);
        }

        /// <summary>
        /// "EditCalendarEvent" opens the edit-note window in the window presenter with the same
        /// args. Any navigation request from that window closes the presenter, whatever name it
        /// gives. A null viewName throws at Equals.
        /// </summary>
        private void navigationRequest(string viewName, params object[] args)
        {
            if (viewName.Equals("EditCalendarEvent"))
            {
                var editNoteWindow = _editNoteWindow.Create();
                _widowContentPresenter.Open(editNoteWindow);
                editNoteWindow.NavigateTo((windowViewName, windowArgs) => { _widowContentPresenter.Close(); }, args);
            }
            else
            {
                _navigateAway(viewName, args);
            }
        }

        /// <summary>
        /// Only Package, PackageInCalendar and Note are handled. If the hit element lies inside
        /// both a DayCanvas and a CalendarDayContainer, both blocks run, and the day-container
        /// result decides isPackageMoved.
        /// </summary>
        private void onDragDrop(object data, Func<UIElement, Point> getPosition)
        {
            if (data is Package || data is PackageInCalendar || data is Note)
            {
                bool isPackageMoved = false;

                if (_positionStoper != null)
                {
                    // The marker is hidden on any drop of a handled type, even outside the
                    // container.
                    _positionStoper.Visibility = Visibility.Collapsed;
                }

                Point pos = getPosition(_container);
                // The bounds are strict, so a drop exactly on the container's edge or outside it
                // changes nothing.
                if (pos.X < _container.ActualWidth && pos.X > 0 && pos.Y < _container.ActualHeight && pos.Y > 0)
                {
                    Visual element = VisualTreeHelper.HitTest(_container, getPosition(_container)).VisualHit as Visual;
                    if (element != null)
                    {
                        Canvas canvas = element.GetParentByName<Canvas>(_container, "DayCanvas");
                        if (canvas != null)
                        {
                            // A canvas drop uses the time the marker last showed during the drag.
                            // For example, a marker at 10:15 places the item at
                            // CurrentCalendarDay.Date plus 10:15.
                            DateTime currentTime = _lastSelectedDateTimeInCanvas;
                            if (isValidDateTime(currentTime))
                            {
                                if (data is PackageInCalendar)
                                {
                                    isPackageMoved = _viewModel.UpdatePackageInCalendar(data as PackageInCalendar, currentTime);
                                }
                                if (data is Package)
                                {
                                    isPackageMoved = _viewModel.AddPackage(data as Package, currentTime);
                                }
                                if (data is Note)
                                {
                                    isPackageMoved = _viewModel.UpdateCalendarEvent(data as Note, currentTime);
                                }
                            }
                        }

                        Grid dayContainer = element.GetParentByName<Grid>(_container, "CalendarDayContainer");
                        if (dayContainer != null)
                        {
                            ContentPresenter presenter = dayContainer.GetParentOfType<ContentPresenter>(_container);
                            // The presenter's Content is expected to be a CalendarDayViewModel;
                            // any other content makes this line throw.
                            DateTime date = (presenter.Content as CalendarDayViewModel).Date;

                            if (data is PackageInCalendar)
                            {
                                PackageInCalendar package = data as PackageInCalendar;
                                // Keeps the hour and minute and changes the day. For example, an
                                // item at 14:30 dropped on the cell for the 12th lands on the 12th
                                // at 14:30, with seconds set to 0.
                                isPackageMoved = _viewModel.UpdatePackageInCalendar(package, new DateTime(date.Year, date.Month, date.Day, package.Date.Hour, package.Date.Minute, 0));
                            }
                            if (data is Package)
                            {
                                // A new package dropped on a day cell, rather than on a day
                                // canvas, is set to 19:00.
                                isPackageMoved = _viewModel.AddPackage(data as Package, new DateTime(date.Year, date.Month, date.Day, 19, 0, 0));
                            }
                            if (data is Note)
                            {
                                Note note = data as Note;
                                isPackageMoved = _viewModel.UpdateCalendarEvent(note, new DateTime(date.Year, date.Month, date.Day, note.Date.Hour, note.Date.Minute, 0));
                            }
                        }
                    }
                }

                // When no handler reported a move, the dragged presenter is shown. When the
                // move succeeded, it stays as set in onCursorMoveInContainerBox.
                if (_dragedContentPresenter != null && !isPackageMoved)
                {
                    _dragedContentPresenter.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// While dragging, a pointer over a DayCanvas positions the time marker there. Anywhere
        /// else inside the container, the marker is hidden.
        /// </summary>
        private void onDrag(object data, Func<UIElement, Point> getPosition)
        {
            if (data is Package || data is PackageInCalendar || data is Note)
            {
                Point pos = getPosition(_container);
                // Outside the container, or when the hit test finds no Visual, the marker keeps
                // whatever state it already had.
                if (pos.X < _container.ActualWidth && pos.X > 0 && pos.Y < _container.ActualHeight && pos.Y > 0)
                {
                    Visual element = VisualTreeHelper.HitTest(_container, getPosition(_container)).VisualHit as Visual;

                    if (element != null)
                    {
                        Canvas canvas = element.GetParentByName<Canvas>(_container, "DayCanvas");
                        if (canvas != null)
                        {
                            setPositionStoperInCanvas(canvas, getPosition);
                            return;
                        }

                        _positionStoper.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Visible marker positions run from -10 to 505, which is 20 × 26 − 15. Given the snapping
        /// in getPositionOnCalendar, these map to times from 04:00 to 23:45.
        /// </summary>
        private void setPositionStoperInCanvas(Canvas canvas, Func<UIElement, Point> getPosition)
        {
            float yPosOnCalendar = getPositionOnCalendar(canvas, getPosition);

            if (yPosOnCalendar < -10f || yPosOnCalendar > _hoursPerDay * _hourHeight - 15)
            {
                _positionStoper.Visibility = Visibility.Collapsed;
                return;
            }

            _positionStoper.Visibility = Visibility.Visible;
            TextBlock timeText = _positionStoper.FindName("TimeText") as TextBlock;

            TimeSpan ts = getTimeSpanBasedOnPosition(yPosOnCalendar);
            // The date comes from the view model's CurrentCalendarDay, not from the hovered
            // canvas, and that day must be non-null here.
            _lastSelectedDateTimeInCanvas = _viewModel.CurrentCalendarDay.Date + ts;
            timeText.Text = string.Format("{0:00}:{1:00}", ts.Hours, ts.Minutes);
            Canvas.SetTop(_positionStoper, yPosOnCalendar);
        }

        /// <summary>
        /// Snaps the pointer's Y on the canvas down to a multiple of 6.5, which is one quarter of
        /// an hour row, then shifts it by -49. For example, Y=100 gives floor(100/6.5)=15, then 15
        /// × 6.5 − 49 = 48.5.
        /// </summary>
        private float getPositionOnCalendar(Canvas canvas, Func<UIElement, Point> getPosition)
        {
            return UnityEngine.Mathf.Floor(getPosition(canvas).Y / (_hourHeight / 4f)) * (_hourHeight / 4f) - 49f;
        }

        private TimeSpan getTimeSpanBasedOnPosition(float yPos)
        {
            // 36000000000 ticks is one hour and 9000000000 ticks is 15 minutes, so the value is in
            // ticks: (yPos+13)/26 hours, rounded to a quarter hour. For example, yPos=48.5 gives
            // 61.5/26 ≈ 2.37 h, which rounds to 2:15, and adding the offset on the next line gives
            // 06:15.
            var minutes = roundToNearestMultiplier((long)(36000000000 * _hoursPerDay * ((yPos + 13f) / (_hoursPerDay * _hourHeight))), 9000000000);
            // Adds the 4:00 start of the visible day.
            return new TimeSpan(0, 4, 0, 0) + new TimeSpan(minutes);
        }

        private void container_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Walks up from the touched visual toward the container. If any ContentPresenter on
            // that path holds a PackageInCalendar or Note, it records the anchor, captures the
            // touch, and switches off the mouse path.
            DependencyObject source = VisualTreeHelper.HitTest(_container, e.GetTouchPoint(_container)).VisualHit; // visual that got clicked on

            for (; source != null; source = VisualTreeHelper.GetParent(source))
            {
                if (source == _container)
                {
                    break;
                }

                if (source is ContentPresenter c)
                {
                    if (c.Content is PackageInCalendar || c.Content is Note)
                    {
                        __mousePosition = e.GetInputPosition(_container);
                        _container.CaptureTouch(e.TouchDevice);

                        _useTouch = true;
                    }
                }
            }
        }

        private void container_TouchUp(object sender, TouchEventArgs e)
        {
            // Clears the anchor and the touch mode, so the next gesture starts fresh.
            __mousePosition = new Point(0f, 0f);
            _container.ReleaseAllTouchCaptures();

            _useTouch = false;
        }

        private void container_TouchMove(object sender, TouchEventArgs e)
        {
            // Touch moves always go to the drag check; capture in PreviewTouchDown keeps them
            // coming to the container.
            onCursorMoveInContainerBox(e, e.Source);
        }

        private void container_MouseMove(object sender, MouseEventArgs e)
        {
            if (_useTouch)
            {
                return;
            }

            // A mouse move without the left button down clears the anchor and never starts a drag.
            if (e.LeftButton == MouseButtonState.Released)
            {
                __mousePosition = new Point(0f, 0f);
                return;
            }

            onCursorMoveInContainerBox(e, e.Source);
        }

        private bool onCursorMoveInContainerBox(InputEventArgs args, object source)
        {
            // The first move of a gesture only sets the anchor. A drag needs a later move whose
            // Norm from the anchor exceeds 6.
            if (__mousePosition == new Point(0f, 0f))
                __mousePosition = args.GetInputPosition(_container);

            if (__mousePosition.Norm(args.GetInputPosition(_container)) <= 6f)
                return false;

            // A move made while another drag is already running starts nothing.
            if (DragDropManager.Instance.DragAndDropInProgress)
                return false;

            Visual obj = VisualTreeHelper.HitTest(_container, args.GetInputPosition(_container)).VisualHit as Visual;
            // Looks for the Button around the hit visual, then the ContentPresenter holding it;
            // that presenter's Content decides what is dragged.
            ContentPresenter picker = obj.GetParentOfType<Noesis.Button>(_container).GetParentOfType<Noesis.ContentPresenter>(_container);

            if (picker != null && picker.Content is PackageInCalendar)
            {
                // A PackageInCalendar drag shows the PackageIcon geometry, while a Note drag below
                // uses the overload without an icon.
                Geometry icon = FindResource("PackageIcon") as Geometry;

                _useTouch = false;
                DragDropManager.Instance.StartDrag(picker.Content as PackageInCalendar, new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)), new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)), icon, args);

                _dragedContentPresenter = picker;
                _dragedContentPresenter.Visibility = Visibility.Visible;
                // Resetting the anchor means a new drag needs a fresh threshold crossing.
                __mousePosition = new Point(0, 0);
            }

            if (picker != null && picker.Content is Note)
            {
                _useTouch = false;
                DragDropManager.Instance.StartDrag(picker.Content as Note, new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)), new SolidColorBrush(Color.FromArgb(255, 0, 0, 0)), args);

                _dragedContentPresenter = picker;
                _dragedContentPresenter.Visibility = Visibility.Visible;
                __mousePosition = new Point(0, 0);
            }
            // Every path returns false; callers ignore the result.
            return false;
        }

        private void onViewModelPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CalendarViewModel.CurrentMonth))
            {
                updateCurrnetMonthText();
            }

            if (e.PropertyName == nameof(CalendarViewModel.CurrentCalendarDay))
            {
                updateSelectedDayText();
            }
        }

        /// <summary>
        /// Divides as double and rounds halves away from zero. For example, 85150000000 with
        /// 9000000000 gives 9.46, then 9, then 81000000000; a ratio of 4.5 would give 5.
        /// </summary>
        public long roundToNearestMultiplier(long value, long multiplier)
        {
            return (long)Math.Round((double)value / multiplier, MidpointRounding.AwayFromZero) * multiplier;
        }

        private bool isValidDateTime(DateTime dateTime)
        {
            // Accepts hours 4 to 23, matching the 04:00 start of the calendar rows.
            if (dateTime.Hour >= 4 && dateTime.Hour < 24)
            {
                return true;
            }
            return false;
        }

        private void updateCurrnetMonthText()
        {
            // Both the culture and the format string come from the user's selected language, so
            // the header follows language changes on its next update.
            CultureInfo culture = new CultureInfo(Localizator.LanguageTagToString(_userSettings.SelectedLanguageTag));
            _currentMonthTextBlock.Text = _viewModel.CurrentMonth.ToString(_localizator.GetTranslationByKey("Current_Month_In_Calendar_Format"), culture);
        }

        private void updateSelectedDayText()
        {
            if (_viewModel.CurrentCalendarDay != null)
            {
                CultureInfo culture = new CultureInfo(Localizator.LanguageTagToString(_userSettings.SelectedLanguageTag));
                // Two lines: the month name, then the day and year as "dd. yyyy".
                _selectedDateTextBlock.Text = _viewModel.CurrentCalendarDay.Date.ToString("MMMM", culture) + "\n" + _viewModel.CurrentCalendarDay.Date.ToString("dd. yyyy", culture);

                if (_viewModel.CurrentCalendarDay.IsCurrentDay)
                {
                    // Today's date gets a red tint; any other day gets dark gray. The channels are
                    // floats from 0 to 1.
                    _selectedDateTextBlock.Foreground = new SolidColorBrush(ColorFactory.FromRgb(0.737f, 0.184f, 0.184f));
                }
                else
                {
                    _selectedDateTextBlock.Foreground = new SolidColorBrush(ColorFactory.FromRgb(0.23f, 0.23f, 0.23f));
                }
            }
            else
            {
                _selectedDateTextBlock.Text = "";
            }
        }
    }
}
