/*
 * Hosts a coach screen for editing one line of players: a goaltender, two defenders, two wings and
 * a center, plus a line color. Players are dragged from a list or from one lineup slot to another.
 * Mouse and touch handlers start drags through the shared DragDropManager once the pointer has
 * moved past a small threshold. That manager's OnDrag and OnDragDrop callbacks show the slot
 * placeholders and write the dropped player into the view model's EditedLine. Color radio buttons
 * and the EditedLine.Color property are kept in step in both directions, and show/hide storyboards
 * run during navigation.
 */
using System;
using System.ComponentModel;
using GALLANIX;
using GALLANIX.MVVM;
using Microsoft.Extensions.DependencyInjection;
using TELTALIA.Models;
using TELTALIA.ViewModels;
using TELTALIA.ViewModels.Coach;
using Noesis;
using NoesisExtensions.Utilities;
using UnityEngine;
using GALLANIX.UI.UserControls;

namespace TELTALIA.Views.Coach
{
    /// <summary>
    /// Navigation enters through NavigateTo and leaves through NavigateFrom. All line data lives in
    /// the injected view model; this class holds only UI references and the state of the drag in
    /// progress.
    /// </summary>
    public class LineupsView : NoesisUserControl, INavigationAware
    {
        /// <summary>
        /// Null when the parameterless constructor is used, and every handler below reads it
        /// without a null check.
        /// </summary>
        private readonly LineupsViewModel _viewModel;
        /// <summary>
        /// Storyboards are looked up by resource key in OnInitialized: show/hide run on navigation,
        /// and the other two switch between editing one line and the list of lines.
        /// </summary>
        private Storyboard _hideAnimation;
        private Storyboard _showAnimation;
        private Storyboard _showEditLine;
        private Storyboard _showLineList;

        /// <summary>
        /// Source list for new players, and also the element all drag-distance positions are
        /// measured against, including drags that start from the lineup slots.
        /// </summary>
        private Noesis.ListBox _playerList;

        /// <summary>
        /// Placeholders are hidden by default, made visible only while a dragged player hovers over
        /// them, and their bounds decide which slot a drop lands in.
        /// </summary>
        private Border _goaltenderPlaceholder;
        private Border _leftWingPlaceholder;
        private Border _rightWingPlaceholder;
        private Border _leftDefenderPlaceholder;
        private Border _centerPlaceholder;
        private Border _rightDefenderPlaceholder;

        /// <summary>
        /// Containers show the players already placed; pressing and moving on one lifts its player
        /// out of the line.
        /// </summary>
        private FrameworkElement _goaltenderContainer;
        private FrameworkElement _leftWingContainer;
        private FrameworkElement _rightWingContainer;
        private FrameworkElement _leftDefenderContainer;
        private FrameworkElement _centerContainer;
        private FrameworkElement _rightDefenderContainer;

        /// <summary>
        /// One radio button per LineColor value; the pairing between button and color is hard-coded
        /// in onColorButtonChecked and editedLineColorChanged.
        /// </summary>
        private RadioButton _yellowButton;
        private RadioButton _redButton;
        private RadioButton _greenButton;
        private RadioButton _blueButton;
        private RadioButton _grayButton;
        private RadioButton _whiteButton;

        /// <summary>
        /// Brushes painted into _colorHolder for the matching line color.
        /// </summary>
        private Brush _greenPlayerBrush;
        private Brush _bluePlayerBrush;
        private Brush _redPlayerBrush;
        private Brush _yellowPlayerBrush;
        private Brush _grayPlayerBrush;
        private Brush _whitePlayerBrush;

        /// <summary>
        /// Swatch showing the edited line's color, or opaque white when no line is being edited.
        /// </summary>
        private Rectangle _colorHolder;

        /// <summary>
        /// Player lifted out of a lineup slot by the current drag, and the slot it came from;
        /// onDragDrop reads both and then resets the player to null.
        /// </summary>
        private Player _backedPlayer;
        private PlayerPosition _backedPlayerPosition;

        /// <summary>
        /// Callback from NavigateFrom, run once the hide animation finishes.
        /// </summary>
        private Action _navigationEnded;

        /// <summary>
        /// Start point of a drag out of the player list; (0,0) marks "not yet recorded", so a press
        /// exactly at the list's origin is recorded again on the next move.
        /// </summary>
        private Noesis.Point _mousePosition2 = new Noesis.Point(0f, 0f);
        /// <summary>
        /// Set while a touch on a selected list item holds touch capture, so mouse moves on the
        /// list are ignored until the touch ends or a drag begins.
        /// </summary>
        private bool _useTouch = false;

        /// <summary>
        /// Size of the floating drag box; StartDrag is always called with height before width.
        /// </summary>
        private const float dragBoxWidth = 62f;
        private const float dragBoxHeight = 55f;

        /// <summary>
        /// Alpha 0 makes the drag box background fully transparent, with a black border.
        /// </summary>
        private readonly Noesis.Color playerBackgroundColor = Noesis.Color.FromArgb(0x00, 0x00, 0x00, 0x00);
        private readonly Noesis.Color playerBorderColor = Noesis.Color.FromRgb(0x00, 0x00, 0x00);
        
        /// <summary>
        /// Start point of a drag out of a lineup slot, kept apart from _mousePosition2 and using
        /// the same (0,0) "unset" rule.
        /// </summary>
        private Noesis.Point _mousePosition = new Noesis.Point(0f, 0f);

        /// <summary>
        /// Leaves _viewModel null and loads no XAML, so an instance built this way has no content.
        /// </summary>
        public LineupsView()
        {
        }

        /// <summary>
        /// The attribute tells ActivatorUtilities to use this constructor when the view is created
        /// through dependency injection.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public LineupsView(LineupsViewModel viewModel)
        {
            _viewModel = viewModel;
            // The view model is stored first, because loading the XAML leads to OnInitialized,
            // which reads it.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/LineupsView.xaml");
        }

        /// <summary>
        /// Runs after the XAML is loaded: it binds the view model, caches every named element and
        /// resource, then wires all handlers. The element fields are used without null checks, so
        /// each name must exist in the XAML.
        /// </summary>
        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            // Resources are looked up by key in child elements; the keys must match those defined
            // in the XAML.
            _greenPlayerBrush = this.FindResourceInChildren<Brush>("PlayerGreen");
            _redPlayerBrush = this.FindResourceInChildren<Brush>("PlayerRed");
            _bluePlayerBrush = this.FindResourceInChildren<Brush>("PlayerBlue");
            _yellowPlayerBrush = this.FindResourceInChildren<Brush>("PlayerYellow");
            _grayPlayerBrush = this.FindResourceInChildren<Brush>("PlayerGray");
            _whitePlayerBrush = this.FindResourceInChildren<Brush>("PlayerWhite");

            _showAnimation = this.FindResourceInChildren<Storyboard>("ShowAnimation");
            _hideAnimation = this.FindResourceInChildren<Storyboard>("HideAnimation");
            _showEditLine = this.FindResourceInChildren<Storyboard>("ShowEditLine");
            _showLineList = this.FindResourceInChildren<Storyboard>("ShowLineList");

            _yellowButton = FindName("YellowButton") as RadioButton;
            _redButton = FindName("RedButton") as RadioButton;
            _greenButton = FindName("GreenButton") as RadioButton;
            _blueButton = FindName("BlueButton") as RadioButton;
            _grayButton = FindName("GrayButton") as RadioButton;
            _whiteButton = FindName("WhiteButton") as RadioButton;

            // Line-level changes come from the view model, while color changes of one line are
            // picked up per line in editedLine_PropertyChanged.
            _viewModel.PropertyChanged += editedLine_PropertyChanged;

            _goaltenderPlaceholder = FindName("GoaltenderPlaceholder") as Border;
            _leftDefenderPlaceholder = FindName("LeftDefenderPlaceholder") as Border;
            _rightDefenderPlaceholder = FindName("RightDefenderPlaceholder") as Border;
            _leftWingPlaceholder = FindName("LeftWingPlaceholder") as Border;
            _centerPlaceholder = FindName("CenterPlaceholder") as Border;
            _rightWingPlaceholder = FindName("RightWingPlaceholder") as Border;

            _goaltenderContainer = FindName("GoaltenderContainer") as FrameworkElement;
            _leftDefenderContainer = FindName("LeftDefenderContainer") as FrameworkElement;
            _rightDefenderContainer = FindName("RightDefenderContainer") as FrameworkElement;
            _leftWingContainer = FindName("LeftWingContainer") as FrameworkElement;
            _centerContainer = FindName("CenterContainer") as FrameworkElement;
            _rightWingContainer = FindName("RightWingContainer") as FrameworkElement;

            _playerList = FindName("PlayerList") as Noesis.ListBox;

            _colorHolder = FindName("ColorHolder") as Noesis.Rectangle;

            // Each lineup slot shares one mouse handler and one touch handler; the sender tells
            // them which slot was pressed.
            _goaltenderContainer.MouseMove += onDragPlayerInLineupWithMouse;
            _leftDefenderContainer.MouseMove += onDragPlayerInLineupWithMouse;
            _rightDefenderContainer.MouseMove += onDragPlayerInLineupWithMouse;
            _leftWingContainer.MouseMove += onDragPlayerInLineupWithMouse;
            _centerContainer.MouseMove += onDragPlayerInLineupWithMouse;
            _rightWingContainer.MouseMove += onDragPlayerInLineupWithMouse;

            _goaltenderContainer.TouchMove += onDragPlayerInLineupWithTouch;
            _leftDefenderContainer.TouchMove += onDragPlayerInLineupWithTouch;
            _rightDefenderContainer.TouchMove += onDragPlayerInLineupWithTouch;
            _leftWingContainer.TouchMove += onDragPlayerInLineupWithTouch;
            _centerContainer.TouchMove += onDragPlayerInLineupWithTouch;
            _rightWingContainer.TouchMove += onDragPlayerInLineupWithTouch;

            // One shared handler for all six colors; it compares the sender with each cached
            // button.
            _redButton.Checked += onColorButtonChecked;
            _greenButton.Checked += onColorButtonChecked;
            _blueButton.Checked += onColorButtonChecked;
            _yellowButton.Checked += onColorButtonChecked;
            _grayButton.Checked += onColorButtonChecked;
            _whiteButton.Checked += onColorButtonChecked;

            // Touch down on a selected item captures the touch, and moves past the threshold start
            // a drag; mouse moves do the same without capture.
            _playerList.TouchMove += scenesListbox_TouchMove;
            _playerList.PreviewTouchDown += scenesListbox_PreviewTouchDown;
            _playerList.TouchUp += scenesListbox_TouchUp;
            _playerList.MouseMove += scenesListbox_MouseMove;

            // DragDropManager is a process-wide singleton, so these callbacks receive drags
            // started from this view and any other source.
            Singleton<DragDropManager>.Instance.OnDrag += onDragOver;
            Singleton<DragDropManager>.Instance.OnDragDrop += onDragDrop;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The show animation starts before the view model receives the navigation parameters, so
        /// both run together.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _showAnimation.Begin();
            this._viewModel.NavigateTo(navigateAway, parameters);
        }

        /// <summary>
        /// Always agrees at once; this view never delays or refuses leaving.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        /// <summary>
        /// Control returns before navigation finishes; the stored callback runs from
        /// onAnimationCompleted when the hide storyboard completes.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            _navigationEnded = navigationEnded;
            // Subscribed just before Begin so the completion of this run is caught; the handler
            // removes itself again.
            _hideAnimation.Completed += onAnimationCompleted;
            _hideAnimation.Begin();
        }

        /// <summary>
        /// Reacts only to EditedLine being replaced. Null shows the line list; a line shows the
        /// edit panel and starts watching that line's Color.
        /// </summary>
        private void editedLine_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals("EditedLine"))
            {
                return;
            }

            // Refreshed first in both branches, so the swatch turns white when editing ends and
            // shows the new line's color when it begins.
            editedLineColorChanged();
            
            if (_viewModel.EditedLine == null)
            {
                _showLineList.Begin();
            }

            if (_viewModel.EditedLine != null)
            {
                _showEditLine.Begin();
                // Keeps the swatch and radio buttons matched to Color when it changes from
                // anywhere, not just from the buttons here.
                _viewModel.EditedLine.PropertyChanged += (o, lineArgs) =>
                {
                    if (lineArgs.PropertyName.Equals("Color"))
                    {
                        editedLineColorChanged();
                    }
                };
            }
        }

        /// <summary>
        /// Removing the handler before calling back means each NavigateFrom triggers its callback
        /// exactly once.
        /// </summary>
        private void onAnimationCompleted(object sender, Noesis.EventArgs args)
        {
            _hideAnimation.Completed -= onAnimationCompleted;
            _navigationEnded();
        }

        /// <summary>
        /// Walks from the touched visual up through its parents, stopping at the list itself. Only
        /// a touch on an item that is already selected captures the touch and marks the event
        /// handled; a touch on an unselected item passes through so the list can select it.
        /// </summary>
        private void scenesListbox_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            var hit = VisualTreeHelper.HitTest(_playerList, e.GetTouchPoint(_playerList));

            var element = hit.VisualHit;

            while (element != null)
            {
                if (element == _playerList)
                {
                    break;
                }

                if (element is ListBoxItem)
                {
                    if ((element as ListBoxItem).IsSelected)
                    {
                        _playerList.CaptureTouch(e.TouchDevice);
                        _useTouch = true;
                        e.Handled = true;
                    }
                }

                element = VisualTreeHelper.GetParent(element);
            }
        }

        /// <summary>
        /// Ends any touch gesture on the list: clears the recorded start point, drops capture and
        /// lets mouse moves through again.
        /// </summary>
        private void scenesListbox_TouchUp(object sender, TouchEventArgs e)
        {
            _mousePosition2 = new Noesis.Point(0f, 0f);
            _playerList.ReleaseAllTouchCaptures();
            _useTouch = false;
        }
        
        private void scenesListbox_TouchMove(object sender, TouchEventArgs e)
        {
            onCursorMoveInScenesListBox(e);
        }

        /// <summary>
        /// Ignored while a touch owns the list. With the button up it only clears the start point,
        /// so the next press records a new one.
        /// </summary>
        private void scenesListbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (_useTouch)
            {
                return;
            }
            
            if (e.LeftButton == MouseButtonState.Released)
            {
                _mousePosition2 = new Noesis.Point(0f, 0f);
                return;
            }

            onCursorMoveInScenesListBox(e);
        }

        /// <summary>
        /// Starts a drag of the selected list player once the pointer has moved more than 6 units
        /// from where the gesture started. Returns true only when a drag was started.
        /// </summary>
        private bool onCursorMoveInScenesListBox(InputEventArgs args)
        {
            // Players can only be dragged from the list while a line is being edited.
            if (_viewModel.EditedLine == null)
            {
                return false;
            }

            // The first move after a reset records the start point, so that move measures a
            // distance of 0 and never starts a drag.
            if (_mousePosition2 == new Noesis.Point(0f, 0f))
            {
                _mousePosition2 = args.GetInputPosition(_playerList);
            }

            // Example: start (10,10), now (14,13): distance sqrt(16+9) = 5, still 5 <= 6, so no
            // drag yet; at (16,10) it is 6, still no drag; at (17,10) it is 7 and the drag starts.
            var distance = Norm(_mousePosition2, args.GetInputPosition(_playerList));

            if (distance <= 6)
            {
                return false;
            }

            // The hit test and parent walk find the ListBoxItem under the current pointer, which
            // may differ from the item pressed.
            var hit = VisualTreeHelper.HitTest(_playerList, args.GetInputPosition(_playerList));

            var element = hit.VisualHit;

            while (element != null)
            {
                if (element == _playerList)
                {
                    break;
                }

                if (element is ListBoxItem)
                {
                    var listBoxItem = element as ListBoxItem;

                    // Moving over an unselected item cancels this attempt, so only the selected
                    // player can be dragged.
                    if (!listBoxItem.IsSelected)
                    {
                        return false;
                    }

                    var player = listBoxItem.Content as Player;

                    // Capture is released before the drag starts so the drag manager receives
                    // further input; _useTouch is cleared with it.
                    _playerList.ReleaseAllTouchCaptures();
                    _useTouch = false;
                    
                    // The payload carries the edited line's current color with the player.
                    PlayerWithColor playerWithColor = new PlayerWithColor(player, _viewModel.EditedLine.Color);

                    Singleton<DragDropManager>.Instance.StartDrag(
                        playerWithColor,
                        new SolidColorBrush(playerBackgroundColor),
                        new SolidColorBrush(playerBorderColor),
                        dragBoxHeight,
                        dragBoxWidth,
                        args);

                    return true;
                }

                element = VisualTreeHelper.GetParent(element);
            }

            return false;
        }

        /// <summary>
        /// Maps the checked button to a LineColor on the edited line. Setting Color raises the
        /// line's change event, which brings back editedLineColorChanged; the button it checks is
        /// already checked then.
        /// </summary>
        private void onColorButtonChecked(object sender, RoutedEventArgs args)
        {
            if (_viewModel.EditedLine == null)
            {
                return;
            }

            if ((sender as RadioButton) == _redButton)
            {
                _viewModel.EditedLine.Color = LineColor.Red;
            }

            if ((sender as RadioButton) == _greenButton)
            {
                _viewModel.EditedLine.Color = LineColor.Green;
            }

            if ((sender as RadioButton) == _yellowButton)
            {
                _viewModel.EditedLine.Color = LineColor.Yellow;
            }

            if ((sender as RadioButton) == _blueButton)
            {
                _viewModel.EditedLine.Color = LineColor.Blue;
            }

            if ((sender as RadioButton) == _grayButton)
            {
                // The gray button maps to the enum member spelled Grey.
                _viewModel.EditedLine.Color = LineColor.Grey;
            }

            if ((sender as RadioButton) == _whiteButton)
            {
                _viewModel.EditedLine.Color = LineColor.White;
            }
        }

        /// <summary>
        /// Paints the swatch with the brush for the line's color and checks the matching radio
        /// button, so the buttons follow color changes made in code. A color outside these six
        /// cases changes neither.
        /// </summary>
        private void editedLineColorChanged()
        {
            if (_viewModel.EditedLine == null)
            {
                // Opaque white swatch when no line is being edited.
                _colorHolder.Fill = new SolidColorBrush(Noesis.Color.FromArgb(255, 255, 255, 255));
                return;
            }


            switch (_viewModel.EditedLine.Color)
            {
                case LineColor.Red:
                    _colorHolder.Fill = _redPlayerBrush;
                    _redButton.IsChecked = true;
                    break;
                case LineColor.Blue:
                    _colorHolder.Fill = _bluePlayerBrush;
                    _blueButton.IsChecked = true;
                    break;
                case LineColor.Green:
                    _colorHolder.Fill = _greenPlayerBrush;
                    _greenButton.IsChecked = true;
                    break;
                case LineColor.Yellow:
                    _colorHolder.Fill = _yellowPlayerBrush;
                    _yellowButton.IsChecked = true;
                    break;
                case LineColor.Grey:
                    _colorHolder.Fill = _grayPlayerBrush;
                    _grayButton.IsChecked = true;
                    break;
                case LineColor.White:
                    _colorHolder.Fill = _whitePlayerBrush;
                    _whiteButton.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// With the button up it only clears the lineup drag start point; while pressed, it passes
        /// on to the shared drag logic. The event source is passed along, but the slot is chosen by
        /// sender.
        /// </summary>
        private void onDragPlayerInLineupWithMouse(object sender, Noesis.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                _mousePosition = new Noesis.Point(0f, 0f);
                return;
            }
            this.onDragPlayerInLineup(sender, e, e.Source);
        }
        
        /// <summary>
        /// Touch moves go straight to the drag logic with no button check.
        /// </summary>
        private void onDragPlayerInLineupWithTouch(object sender, TouchEventArgs e)
        {
            this.onDragPlayerInLineup(sender, e, e.Source);
        }

        /// <summary>
        /// Lifts the player out of the pressed slot once the pointer moves more than 3 units from
        /// its start. Positions are taken relative to _playerList, and only the difference between
        /// them matters. Example: start (0,0) recorded as (5,5), now (7,6): distance sqrt(4+1) ≈
        /// 2.24, no drag; at (8,7) it is ≈ 3.61 and the drag starts.
        /// </summary>
        private void onDragPlayerInLineup(object sender, InputEventArgs inputArgs, object source)
        {
            // Unlike the list path, the start point is not reset here when a drag begins; it is
            // cleared only on a mouse move with the button released.
            if (_mousePosition == new Noesis.Point(0f, 0f))
            {
                _mousePosition = inputArgs.GetInputPosition(_playerList);
            }

            var distance = Norm(_mousePosition, inputArgs.GetInputPosition(_playerList));

            if (distance <= 3)
            {
                return;
            }
            
            // Each slot starts a drag only when it holds a player, and emptying the slot
            // afterwards makes later moves over it do nothing until a player is placed there
            // again.
            if ((sender as FrameworkElement) == _goaltenderContainer && _viewModel.EditedLine.Goaltender != null)
            {
                var playerWithColor = new PlayerWithColor(_viewModel.EditedLine.Goaltender, _viewModel.EditedLine.Color);
                Singleton<DragDropManager>.Instance.StartDrag(
                    playerWithColor,
                    new SolidColorBrush(playerBackgroundColor),
                    new SolidColorBrush(playerBorderColor),
                    dragBoxHeight,
                    dragBoxWidth,
                    inputArgs);
                // The lifted player and its slot are recorded for onDragDrop, and the slot is
                // emptied at once, so the player is shown only in the drag box while dragging.
                _backedPlayer = _viewModel.EditedLine.Goaltender;
                _backedPlayerPosition = PlayerPosition.Goaltender;
                _viewModel.EditedLine.Goaltender = null;
            }

            if ((sender as FrameworkElement) == _leftDefenderContainer && _viewModel.EditedLine.LeftDefender != null)
            {
                var playerWithColor = new PlayerWithColor(_viewModel.EditedLine.LeftDefender, _viewModel.EditedLine.Color);

                Singleton<DragDropManager>.Instance.StartDrag(
                    playerWithColor,
                    new SolidColorBrush(playerBackgroundColor),
                    new SolidColorBrush(playerBorderColor),
                    dragBoxHeight,
                    dragBoxWidth,
                    inputArgs);
                _backedPlayer = _viewModel.EditedLine.LeftDefender;
                _backedPlayerPosition = PlayerPosition.LeftDefender;
                _viewModel.EditedLine.LeftDefender = null;
            }

            if ((sender as FrameworkElement) == _rightDefenderContainer && _viewModel.EditedLine.RightDefender != null)
            {
                var playerWithColor = new PlayerWithColor(_viewModel.EditedLine.RightDefender, _viewModel.EditedLine.Color);
                Singleton<DragDropManager>.Instance.StartDrag(
                    playerWithColor,
                    new SolidColorBrush(playerBackgroundColor),
                    new SolidColorBrush(playerBorderColor),
                    dragBoxHeight,
                    dragBoxWidth,
                    inputArgs);
                _backedPlayer = _viewModel.EditedLine.RightDefender;
                _backedPlayerPosition = PlayerPosition.RightDefender;
                _viewModel.EditedLine.RightDefender = null;
            }

            if ((sender as FrameworkElement) == _leftWingContainer && _viewModel.EditedLine.LeftWing != null)
            {
                var playerWithColor = new PlayerWithColor(_viewModel.EditedLine.LeftWing, _viewModel.EditedLine.Color);

                Singleton<DragDropManager>.Instance.StartDrag(
                    playerWithColor,
                    new SolidColorBrush(playerBackgroundColor),
                    new SolidColorBrush(playerBorderColor),
                    dragBoxHeight,
                    dragBoxWidth,
                    inputArgs);
                _backedPlayer = _viewModel.EditedLine.LeftWing;
                _backedPlayerPosition = PlayerPosition.LeftWing;
                _viewModel.EditedLine.LeftWing = null;
            }

            if ((sender as FrameworkElement) == _centerContainer && _viewModel.EditedLine.Center != null)
            {
                var playerWithColor = new PlayerWithColor(_viewModel.EditedLine.Center, _viewModel.EditedLine.Color);

                Singleton<DragDropManager>.Instance.StartDrag(
                    playerWithColor,
                    new SolidColorBrush(playerBackgroundColor),
                    new SolidColorBrush(playerBorderColor),
                    dragBoxHeight,
                    dragBoxWidth,
                    inputArgs);
                _backedPlayer = _viewModel.EditedLine.Center;
                _backedPlayerPosition = PlayerPosition.Center;
                _viewModel.EditedLine.Center = null;
            }

            if ((sender as FrameworkElement) == _rightWingContainer && _viewModel.EditedLine.RightWing != null)
            {
                var playerWithColor = new PlayerWithColor(_viewModel.EditedLine.RightWing, _viewModel.EditedLine.Color);

                Singleton<DragDropManager>.Instance.StartDrag(
                    playerWithColor,
                    new SolidColorBrush(playerBackgroundColor),
                    new SolidColorBrush(playerBorderColor),
                    dragBoxHeight,
                    dragBoxWidth,
                    inputArgs);
                _backedPlayer = _viewModel.EditedLine.RightWing;
                _backedPlayerPosition = PlayerPosition.RightWing;
                _viewModel.EditedLine.RightWing = null;
            }
        }

        /// <summary>
        /// Called as a drag moves: each placeholder is shown when the pointer lies inside it and
        /// hidden otherwise. getPosition converts the pointer into the given element's coordinates,
        /// and it is called once per placeholder.
        /// </summary>
        private void onDragOver(object data, Func<UIElement, Noesis.Point> getPosition)
        {
            // Ignores any payload that is not a Player, so drags of other data leave the
            // placeholders alone.
            if (!(data is Player))
            {
                return;
            }

            if (_goaltenderPlaceholder.IsRelativePointInside(getPosition(_goaltenderPlaceholder)))
            {
                _goaltenderPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _goaltenderPlaceholder.Visibility = Visibility.Hidden;
            }

            if (_leftDefenderPlaceholder.IsRelativePointInside(getPosition(_leftDefenderPlaceholder)))
            {
                _leftDefenderPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _leftDefenderPlaceholder.Visibility = Visibility.Hidden;
            }

            if (_rightDefenderPlaceholder.IsRelativePointInside(getPosition(_rightDefenderPlaceholder)))
            {
                _rightDefenderPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _rightDefenderPlaceholder.Visibility = Visibility.Hidden;
            }

            if (_leftWingPlaceholder.IsRelativePointInside(getPosition(_leftWingPlaceholder)))
            {
                _leftWingPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _leftWingPlaceholder.Visibility = Visibility.Hidden;
            }

            if (_centerPlaceholder.IsRelativePointInside(getPosition(_centerPlaceholder)))
            {
                _centerPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _centerPlaceholder.Visibility = Visibility.Hidden;
            }

            if (_rightWingPlaceholder.IsRelativePointInside(getPosition(_rightWingPlaceholder)))
            {
                _rightWingPlaceholder.Visibility = Visibility.Visible;
            }
            else
            {
                _rightWingPlaceholder.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles the drop: the player goes into the first placeholder under the pointer, checked
        /// in the order goaltender, left defender, right defender, left wing, center, right wing.
        /// The same player, matched by Id, is removed from every other slot first, so a player
        /// fills at most one slot.
        /// </summary>
        private void onDragDrop(object data, Func<UIElement, Noesis.Point> getPosition)
        {
            // Payloads that are not a Player return at once; _backedPlayer is not reset on that
            // path.
            if (!(data is Player))
            {
                return;
            }

            // The payload is read as a PlayerWithColor; only the player fields below are copied
            // into a new Player, leaving the color out.
            PlayerWithColor dragPlayer = (data as PlayerWithColor);
            var player = new Player();
            player.Id = dragPlayer.Id;
            player.FirstName = dragPlayer.FirstName;
            player.LastName = dragPlayer.LastName;
            player.Block = dragPlayer.Block;
            player.Position = dragPlayer.Position;
            player.StickSide = dragPlayer.StickSide;
            player.Phone = dragPlayer.Phone;
            player.Number = dragPlayer.Number;

            // All placeholders are hidden before the null check, so they clear even when no line
            // is being edited.
            _goaltenderPlaceholder.Visibility = Visibility.Hidden;
            _leftDefenderPlaceholder.Visibility = Visibility.Hidden;
            _rightDefenderPlaceholder.Visibility = Visibility.Hidden;
            _centerPlaceholder.Visibility = Visibility.Hidden;
            _leftWingPlaceholder.Visibility = Visibility.Hidden;
            _rightWingPlaceholder.Visibility = Visibility.Hidden;
            
            // Without an edited line the drop does nothing more; _backedPlayer is left as it was
            // on this path as well.
            if (_viewModel.EditedLine == null)
            {
                return;
            }

            // Slot values are read once before any change, so the Id checks below compare against
            // the line as it was when the drop arrived.
            var goaltender = _viewModel.EditedLine.Goaltender;
            var leftDefender = _viewModel.EditedLine.LeftDefender;
            var rightDefender = _viewModel.EditedLine.RightDefender;
            var leftWing = _viewModel.EditedLine.LeftWing;
            var center = _viewModel.EditedLine.Center;
            var rightWing = _viewModel.EditedLine.RightWing;

            // Slot being dropped on is not cleared first: its old player is simply overwritten.
            // Example: dragging the left wing (Id 7) onto the goaltender clears LeftWing because
            // Id 7 matches, then sets Goaltender to the copy of 7, and the former goaltender
            // leaves the line.
            if (_goaltenderPlaceholder.IsRelativePointInside(getPosition(_goaltenderPlaceholder)))
            {
                if (leftDefender != null)
                {
                    if (leftDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftDefender = null;
                    }
                }

                if (rightDefender != null)
                {
                    if (rightDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightDefender = null;
                    }
                }

                if (leftWing != null)
                {
                    if (leftWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftWing = null;
                    }
                }

                if (center != null)
                {
                    if (center.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Center = null;
                    }
                }

                if (rightWing != null)
                {
                    if (rightWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightWing = null;
                    }
                }
                // Slot gets the fresh copy built above, not the dragged object.
                _viewModel.EditedLine.Goaltender = player;
            }
            else if (_leftDefenderPlaceholder.IsRelativePointInside(getPosition(_leftDefenderPlaceholder)))
            {
                if (goaltender != null)
                {
                    if (goaltender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Goaltender = null;
                    }
                }

                if (rightDefender != null)
                {
                    if (rightDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightDefender = null;
                    }
                }

                if (leftWing != null)
                {
                    if (leftWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftWing = null;
                    }
                }

                if (center != null)
                {
                    if (center.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Center = null;
                    }
                }

                if (rightWing != null)
                {
                    if (rightWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightWing = null;
                    }
                }
                _viewModel.EditedLine.LeftDefender = player;
            }
            else if (_rightDefenderPlaceholder.IsRelativePointInside(getPosition(_rightDefenderPlaceholder)))
            {
                if (goaltender != null)
                {
                    if (goaltender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Goaltender = null;
                    }
                }

                if (leftDefender != null)
                {
                    if (leftDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftDefender = null;
                    }
                }

                if (leftWing != null)
                {
                    if (leftWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftWing = null;
                    }
                }

                if (center != null)
                {
                    if (center.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Center = null;
                    }
                }

                if (rightWing != null)
                {
                    if (rightWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightWing = null;
                    }
                }
                _viewModel.EditedLine.RightDefender = player;
            }
            else if (_leftWingPlaceholder.IsRelativePointInside(getPosition(_leftWingPlaceholder)))
            {
                if (goaltender != null)
                {
                    if (goaltender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Goaltender = null;
                    }
                }

                if (leftDefender != null)
                {
                    if (leftDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftDefender = null;
                    }
                }

                if (rightDefender != null)
                {
                    if (rightDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightDefender = null;
                    }
                }

                if (center != null)
                {
                    if (center.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Center = null;
                    }
                }

                if (rightWing != null)
                {
                    if (rightWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightWing = null;
                    }
                }
                _viewModel.EditedLine.LeftWing = player;
            }
            else if (_centerPlaceholder.IsRelativePointInside(getPosition(_centerPlaceholder)))
            {
                if (goaltender != null)
                {
                    if (goaltender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Goaltender = null;
                    }
                }

                if (leftDefender != null)
                {
                    if (leftDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftDefender = null;
                    }
                }

                if (rightDefender != null)
                {
                    if (rightDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightDefender = null;
                    }
                }

                if (leftWing != null)
                {
                    if (leftWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftWing = null;
                    }
                }

                if (rightWing != null)
                {
                    if (rightWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightWing = null;
                    }
                }
                _viewModel.EditedLine.Center = player;
            }
            else if (_rightWingPlaceholder.IsRelativePointInside(getPosition(_rightWingPlaceholder)))
            {
                if (goaltender != null)
                {
                    if (goaltender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Goaltender = null;
                    }
                }

                if (leftDefender != null)
                {
                    if (leftDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftDefender = null;
                    }
                }

                if (rightDefender != null)
                {
                    if (rightDefender.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.RightDefender = null;
                    }
                }

                if (leftWing != null)
                {
                    if (leftWing.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.LeftWing = null;
                    }
                }

                if (center != null)
                {
                    if (center.Id.Equals(player.Id))
                    {
                        _viewModel.EditedLine.Center = null;
                    }
                }
                _viewModel.EditedLine.RightWing = player;
            }
            else if (_backedPlayer != null)
            {
                if (_backedPlayerPosition == PlayerPosition.Goaltender)
                {
                    _viewModel.EditedLine.Goaltender = null;
                }

                if (_backedPlayerPosition == PlayerPosition.LeftDefender)
                {
                    _viewModel.EditedLine.LeftDefender = null;
                }

                if (_backedPlayerPosition == PlayerPosition.RightDefender)
                {
                    _viewModel.EditedLine.RightDefender = null;
                }

                if (_backedPlayerPosition == PlayerPosition.LeftWing)
                {
                    _viewModel.EditedLine.LeftWing = null;
                }

                if (_backedPlayerPosition == PlayerPosition.Center)
                {
                    _viewModel.EditedLine.Center = null;
                }

                if (_backedPlayerPosition == PlayerPosition.RightWing)
                {
                    _viewModel.EditedLine.RightWing = null;
                }
            }

            // Reset after any drop that got past the early returns, whether or not a slot was hit.
            _backedPlayer = null;
        }

        /// <summary>
        /// Straight-line distance between two points; the drag thresholds compare against it, e.g.
        /// (0,0) to (3,4) gives 5.
        /// </summary>
        private float Norm(Noesis.Point p1, Noesis.Point p2)
        {
            return Mathf.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
    }
}
