/*
 * Overlays a help toggle on a target element and coordinates help popups across every loaded
 * instance. Loading finds the XAML parts, sizes the inner grid to the target, places the toggle at
 * one of nine anchor points and adds the instance to a shared static list. Checking the toggle
 * opens HelpContent, highlights the border, captures the mouse on the content's child and closes
 * every other instance's popup and help content. A later mouse press that hits nothing in that
 * child unchecks the toggle, releases capture, hides the content and calls OpenAll. OpenAll
 * reopens popups only for enabled instances whose target passes a screen-bounds and hit-test
 * check, and that check needs ContentContainer assigned beforehand.
 */
using System;
using System.Collections.Generic;
using Noesis;
using NoesisExtensions.Utilities;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    public class HelpButton : NoesisUserControl
    {
        /// <summary>
        /// Shared reference element for the visibility hit test. It must be assigned before OpenAll
        /// runs, or before a toggle is checked while HelpContent is set, because
        /// isTargetElementVisible throws InvalidOperationException while it is null.
        /// </summary>
        public static FrameworkElement ContentContainer = null;

        private ToggleButton _toggleButton;
        private Popup _popup;
        private Border _border;
        private Grid _grid;

        /// <summary>
        /// Gates the three property-changed callbacks: while it is false they return without
        /// touching the XAML parts, so values set then take effect only through OnLoaded.
        /// </summary>
        private bool _isPostInit;

        /// <summary>
        /// Holds every loaded instance: OnLoaded adds to it and OnUnloaded removes from it.
        /// OpenAll, HideAll and hideAllInstancesExcept iterate it, skipping null entries, and
        /// OpenAll prunes those nulls.
        /// </summary>
        private static List<HelpButton> instances = new List<HelpButton>();
        
        /// <summary>
        /// A Popup supplied from outside. showHelpContent and hideHelpContent drive its IsOpen, and
        /// its Child takes the mouse capture while the help is open.
        /// </summary>
        public static DependencyProperty HelpContentProperty = DependencyProperty.Register(
            "HelpContent", typeof(Popup), typeof(HelpButton), new PropertyMetadata(null));

        public static DependencyProperty TargetElementProperty = DependencyProperty.Register(
            "TargetElement", typeof(FrameworkElement), typeof(HelpButton),
            new PropertyMetadata(default(FrameworkElement), targetElementChanged));

        public static DependencyProperty ButtonPlacementPositionProperty = DependencyProperty.Register(
            "ButtonPlacementPosition", typeof(PlacementPosition), typeof(HelpButton),
            new PropertyMetadata(PlacementPosition.Center, buttonPlacementPositionChanged));

        public static DependencyProperty UseBorderProperty = DependencyProperty.Register(
            "UseBorder", typeof(bool), typeof(HelpButton),
            new PropertyMetadata(false, useBorderChanged));

        public static DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
            "HorizontalOffset", typeof(float), typeof(HelpButton), new PropertyMetadata(0.0f));

        public static DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            "VerticalOffset", typeof(float), typeof(HelpButton), new PropertyMetadata(0.0f));

        /// <summary>
        /// Brush put on the border while help content is shown; hideHelpContent replaces it with a
        /// brush whose alpha is zero.
        /// </summary>
        private Brush _highlightBorderBackground = new SolidColorBrush(ColorFactory.FromRgba(0.53f, 0.53f, 0.53f, 0.81f));
        
        public Popup HelpContent
        {
            get { return (Popup) GetValue(HelpContentProperty); }
            set { SetValue(HelpContentProperty, value); }
        }

        public FrameworkElement TargetElement
        {
            get { return (FrameworkElement) GetValue(TargetElementProperty); }
            set { SetValue(TargetElementProperty, value); }
        }

        public PlacementPosition ButtonPlacementPosition
        {
            get { return (PlacementPosition) GetValue(ButtonPlacementPositionProperty); }
            set { SetValue(ButtonPlacementPositionProperty, value); }
        }

        public bool UseBorder
        {
            get { return (bool) GetValue(UseBorderProperty); }
            set { SetValue(UseBorderProperty, value); }
        }

        public float HorizontalOffset
        {
            get { return (float) GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public float VerticalOffset
        {
            get { return (float) GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        public HelpButton()
        {
            Initialized += OnInitialized;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, @"Assets/GALLANIX/UserControls/HelpButton/HelpButton.xaml");
        }

        /// <summary>
        /// Named parts are resolved with as-casts, so a missing or renamed part leaves a null field
        /// that fails at its first use below. Setting the popup's DataContext to this lets its
        /// bindings read this control's properties.
        /// </summary>
        protected override void OnLoaded(object sender, RoutedEventArgs args)
        {
            _toggleButton = FindName("ToggleButton") as ToggleButton;
            _popup = FindName("Popup") as Popup;
            _border = FindName("Border") as Border;
            _grid = FindName("Grid") as Grid;

            _popup.DataContext = this;

            // IsChecked is a nullable bool, so only an explicit false closes the content here; an
            // indeterminate null leaves it alone.
            if (_toggleButton.IsChecked == false && HelpContent != null)
            {
                HelpContent.IsOpen = false;
            }

            _toggleButton.Checked += toggleButtonChecked;

            // The grid takes the target's current size and follows later resizes through
            // SizeChanged. OnUnloaded removes that subscription, and targetElementChanged moves it
            // to a new target.
            if (TargetElement != null)
            {
                _grid.Width = TargetElement.ActualWidth;
                _grid.Height = TargetElement.ActualHeight;

                TargetElement.SizeChanged += targetElementSizeChanged;
            }

            if (UseBorder)
            {
                _border.Visibility = Visibility.Visible;
            }
            else
            {
                _border.Visibility = Visibility.Hidden;
            }

            // Must run after _toggleButton is found, because it writes the toggle's alignment and
            // transform.
            positionButton(ButtonPlacementPosition);
            
            instances.Add(this);
        }

        /// <summary>
        /// Mirrors OnLoaded. Handlers are detached before the part references are nulled, and
        /// removing the instance from the list keeps the static methods from reaching its nulled
        /// parts.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            _toggleButton.Checked -= toggleButtonChecked;

            if (TargetElement != null)
            {
                TargetElement.SizeChanged -= targetElementSizeChanged;
            }

            _popup.DataContext = null;

            _toggleButton = null;
            _popup = null;
            _border = null;
            _grid = null;
            
            instances.Remove(this);
        }

        private void showHelpContent()
        {
            if (HelpContent != null)
            {
                HelpContent.IsOpen = true;
            }

            _border.Background = _highlightBorderBackground;
        }

        private void hideHelpContent()
        {
            if (HelpContent != null)
            {
                HelpContent.IsOpen = false;
            }

            _border.Background = new SolidColorBrush(Noesis.Color.FromArgb(0, 0, 0, 0));
        }

        /// <summary>
        /// Probes the centre of TargetElement. The point must lie inside Unity's Screen bounds, the
        /// target itself must be hit there, and the same spot in ContentContainer must hit either
        /// nothing or that same visual.
        /// </summary>
        private bool isTargetElementVisible()
        {
            if (ContentContainer == null)
            {
                throw new InvalidOperationException("You must set the ContentContainer variable");
            }

            // Example: a 120 by 40 target gives the local centre (60, 20). PointToScreen maps it
            // to screen pixels for the bounds test.
            var size = VisualTreeHelper.GetSize(TargetElement);
            var relativePoint = new Noesis.Point(size.Width / 2f, size.Height / 2f);
            var screenPoint = TargetElement.PointToScreen(relativePoint);

            if (screenPoint.X > Screen.width || screenPoint.X < 0 || screenPoint.Y < 0 ||
                screenPoint.Y > Screen.height)
            {
                return false;
            }

            // Expresses the same screen point in ContentContainer's coordinates, so both hit tests
            // probe one physical spot.
            var relativeContainerPoint = ContentContainer.PointFromScreen(screenPoint);

            var result = VisualTreeHelper.HitTest(TargetElement, relativePoint);
            var containerResult = VisualTreeHelper.HitTest(ContentContainer, relativeContainerPoint);

            // No hit on the target means nothing of it is drawn at its centre. A container hit on
            // any visual other than the target's own visual means something else covers that spot.
            if (result.VisualHit == null)
            {
                return false;
            }

            if (containerResult.VisualHit == null)
            {
                return true;
            }

            if (containerResult.VisualHit == result.VisualHit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only when the toggle becomes checked; mouseDownHandler does the unchecking. The
        /// visibility call throws if ContentContainer is unset. Capturing the mouse on
        /// HelpContent.Child routes presses anywhere to that child, so an outside press can be
        /// detected. The MouseDown handler is added on each check and removed when a press misses.
        /// </summary>
        private void toggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (HelpContent != null)
            {
                isTargetElementVisible();

                showHelpContent();
                HelpContent.Child.MouseDown += mouseDownHandler;

                if (!HelpContent.Child.CaptureMouse())
                {
                    Debug.Log("Mouse has not been captured");
                }
            }

            // Runs whether or not HelpContent is set, closing every other registered instance's
            // popup and help content.
            hideAllInstancesExcept(this);
        }

        private void targetElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _grid.Width = TargetElement.ActualWidth;
            _grid.Height = TargetElement.ActualHeight;
        }

        /// <summary>
        /// Aligns the toggle to one of nine anchors and shifts it 16 units outward on each axis
        /// that sits on an edge, then adds HorizontalOffset and VerticalOffset. Example: RightTop
        /// with offsets 4 and 0 aligns right and top and translates by (20, -16). Offsets are read
        /// only here, so changing an offset alone does not move the button. A value outside these
        /// cases leaves the alignment and transform as they were.
        /// </summary>
        private void positionButton(PlacementPosition position)
        {
            var xOffset = HorizontalOffset;
            var yOffset = VerticalOffset;

            switch (position)
            {
                case PlacementPosition.Center:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Center;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Center;
                    _toggleButton.RenderTransform = new TranslateTransform(0f + xOffset, 0f + yOffset);
                    break;

                case PlacementPosition.LeftTop:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Left;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Top;
                    _toggleButton.RenderTransform = new TranslateTransform(-16f + xOffset, -16f + yOffset);
                    break;

                case PlacementPosition.CenterTop:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Center;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Top;
                    _toggleButton.RenderTransform = new TranslateTransform(0f + xOffset, -16f + yOffset);
                    break;

                case PlacementPosition.RightTop:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Right;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Top;
                    _toggleButton.RenderTransform = new TranslateTransform(16f + xOffset, -16f + yOffset);
                    break;

                case PlacementPosition.RightCenter:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Right;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Center;
                    _toggleButton.RenderTransform = new TranslateTransform(16f + xOffset, 0f + yOffset);
                    break;

                case PlacementPosition.RightBottom:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Right;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Bottom;
                    _toggleButton.RenderTransform = new TranslateTransform(16f + xOffset, 16f + yOffset);
                    break;

                case PlacementPosition.CenterBottom:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Center;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Bottom;
                    _toggleButton.RenderTransform = new TranslateTransform(0f + xOffset, 16f + yOffset);
                    break;

                case PlacementPosition.LeftBottom:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Left;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Bottom;
                    _toggleButton.RenderTransform = new TranslateTransform(-16f + xOffset, 16f + yOffset);
                    break;

                case PlacementPosition.LeftCenter:
                    _toggleButton.HorizontalAlignment = HorizontalAlignment.Left;
                    _toggleButton.VerticalAlignment = VerticalAlignment.Center;
                    _toggleButton.RenderTransform = new TranslateTransform(-16f + xOffset, 0f + yOffset);
                    break;
            }
        }

        /// <summary>
        /// Attached to HelpContent.Child while it holds the capture. The press position is
        /// hit-tested against that child, so a null VisualHit means the press landed outside its
        /// visuals. Such a press is marked handled; then the toggle is unchecked, capture is
        /// released, this handler is detached, the content is hidden and OpenAll reopens eligible
        /// popups. A press that hits the child does nothing, so the content stays open.
        /// </summary>
        private void mouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            var panel = sender as FrameworkElement;
            var result = VisualTreeHelper.HitTest(panel, e.GetPosition(panel));

            if (result.VisualHit == null)
            {
                e.Handled = true;
                _toggleButton.IsChecked = false;
                HelpContent.Child.ReleaseMouseCapture();
                HelpContent.Child.MouseDown -= mouseDownHandler;
                hideHelpContent();
                OpenAll();
            }
        }

        /// <summary>
        /// Touch counterpart of mouseDownHandler: it runs the same outside-hit test on the touch
        /// point and releases all touch captures instead of the mouse capture.
        /// </summary>
        private void touchDownHandler(object sender, TouchEventArgs e)
        {
            Debug.Log("touch down handler");
            var panel = sender as FrameworkElement;
            var result = VisualTreeHelper.HitTest(panel, e.GetTouchPoint(panel));

            if (result.VisualHit == null)
            {
                Debug.Log("u ifu sam");
                e.Handled = true;
                _toggleButton.IsChecked = false;
                HelpContent.Child.ReleaseAllTouchCaptures();
                HelpContent.Child.TouchDown -= touchDownHandler;
                hideHelpContent();
                OpenAll();
            }
        }

        /// <summary>
        /// Moves the SizeChanged subscription from the old target to the new one and resizes the
        /// grid at once. A null new value leaves the grid at its last size.
        /// </summary>
        private static void targetElementChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as HelpButton;

            if (!instance._isPostInit)
            {
                return;
            }

            var newValue = args.NewValue as FrameworkElement;
            var oldValue = args.OldValue as FrameworkElement;

            if (oldValue != null)
            {
                oldValue.SizeChanged -= instance.targetElementSizeChanged;
            }

            if (newValue != null)
            {
                instance._grid.Width = newValue.ActualWidth;
                instance._grid.Height = newValue.ActualHeight;

                newValue.SizeChanged += instance.targetElementSizeChanged;
            }
        }

        /// <summary>
        /// Reapplies placement with the new anchor; positionButton reads the current offsets
        /// itself.
        /// </summary>
        private static void buttonPlacementPositionChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as HelpButton;

            if (!instance._isPostInit)
            {
                return;
            }

            instance.positionButton((PlacementPosition) args.NewValue);
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the border's layout space.
        /// </summary>
        private static void useBorderChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as HelpButton;

            if (!instance._isPostInit)
            {
                return;
            }

            if ((bool) args.NewValue)
            {
                instance._border.Visibility = Visibility.Visible;
            }
            else
            {
                instance._border.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Skips null entries and the excluded instance. For each of the others it closes the
        /// instance's own popup, closes its HelpContent and clears its border highlight.
        /// </summary>
        private static void hideAllInstancesExcept(HelpButton excluded)
        {
            foreach (var button in instances)
            {
                if (button != null && button != excluded)
                {
                    button._popup.IsOpen = false;
                    button.hideHelpContent();
                }
            }
        }

        /// <summary>
        /// Each visibility check throws if ContentContainer is unset. Instances that are disabled
        /// or whose targets fail the check are skipped rather than closed, so their popups keep
        /// their current state. Nulls are counted, and the list is purged only when a pass sees
        /// more than five: six nulls trigger RemoveAll, five do not.
        /// </summary>
        public static void OpenAll()
        {
            var nullCounter = 0;

            foreach (var button in instances)
            {
                if (button == null)
                {
                    nullCounter++;
                    continue;
                }

                if (!button.isTargetElementVisible() || !button.IsEnabled)
                {
                    continue;
                }

                button._popup.IsOpen = true;
            }
        
            if (nullCounter > 5)
            {
                instances.RemoveAll(x => x == null);
            }
        }

        /// <summary>
        /// Closes only each instance's own popup. Unlike hideAllInstancesExcept, it leaves
        /// HelpContent and the border brush untouched.
        /// </summary>
        public static void HideAll()
        {
            foreach (var button in instances)
            {
                if (button != null)
                {
                    button._popup.IsOpen = false;
                }
            }
        }
    }
}
