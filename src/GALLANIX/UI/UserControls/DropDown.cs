/*
 * Wraps a popup that opens when an external ToggleButton is checked and closes on a mouse-up
 * outside its container. Assigning ToggleButton moves the Checked subscription to the new button.
 * Checking it sets IsOpen and captures the mouse on the container, and isOpenChanged mirrors
 * IsOpen onto the popup. While the control is loaded, a MouseUp on the container either acts for
 * the CheckBox or Button under the pointer or, when it falls outside the container's bounds,
 * closes the drop-down, unchecks the toggle button and releases capture. OnLoaded finds the popup
 * and container and OnUnloaded forgets them, so popup updates only happen between the two.
 */
namespace GALLANIX.UI.UserControls
{
    using Noesis;
    
    public class DropDown : NoesisUserControl
    {
        /// <summary>
        /// The button that opens the drop-down; toggleButtonChanged handles its subscription. It
        /// must be set before an outside click happens, since that click unchecks it.
        /// </summary>
        public ToggleButton ToggleButton
        {
            get => (ToggleButton)GetValue(ToggleButtonProperty);
            set => SetValue(ToggleButtonProperty, value);
        }
        
        public object AdditionalContent
        {
            get => GetValue(AdditionalContentProperty);
            set => SetValue(AdditionalContentProperty, value);
        }
        
        public float VerticalOffset
        {
            get => (float)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }
        
        public float HorizontalOffset
        {
            get => (float)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }
        
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public static DependencyProperty ToggleButtonProperty = DependencyProperty.Register(nameof(ToggleButton), typeof(ToggleButton), typeof(DropDown), new PropertyMetadata(null, toggleButtonChanged));
        public static readonly DependencyProperty AdditionalContentProperty = DependencyProperty.Register(nameof(AdditionalContent), typeof(object), typeof(DropDown), new PropertyMetadata());
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(nameof(VerticalOffset), typeof(float), typeof(DropDown), new PropertyMetadata());
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(nameof(HorizontalOffset), typeof(float), typeof(DropDown), new PropertyMetadata());
        /// <summary>
        /// Changing IsOpen drives the popup through isOpenChanged once OnLoaded has found the
        /// popup; OnLoaded applies any earlier value.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DropDown), new PropertyMetadata(false, isOpenChanged));

        private Popup _popup;
        /// <summary>
        /// Holds mouse capture while open, and its bounds decide whether a click counts as inside
        /// or outside.
        /// </summary>
        private FrameworkElement _container;

        public DropDown()
        {
            Initialized += OnInitialized;
            InitializeComponent();
        }
        
        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/DropDown/DropDown.xaml");
        }

        /// <summary>
        /// Applies an IsOpen value set before loading to the popup and captures the mouse if it is
        /// already open. OnUnloaded removes the MouseUp subscription added here.
        /// </summary>
        protected override void OnLoaded(object sender, RoutedEventArgs args)
        {
            _popup = FindName("Popup") as Popup;
            _container = FindName("Container") as FrameworkElement;
            _popup.IsOpen = IsOpen;
            if (IsOpen)
            {
                _container.CaptureMouse();
            }
            _container.MouseUp += mouseDownHandler;
        }
        
        /// <summary>
        /// Clearing both fields makes isOpenChanged and toggleButtonChecked skip the popup and
        /// capture until the next OnLoaded finds them again.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            _container.MouseUp -= mouseDownHandler;
            _popup = null;
            _container = null;
        }

        /// <summary>
        /// Shuts only the popup: IsOpen, the toggle button's check state and mouse capture stay as
        /// they are. _popup must be non-null, so call this only while loaded.
        /// </summary>
        public void Close()
        {
            _popup.IsOpen = false;
        }
        
        /// <summary>
        /// Capture routes later mouse input to _container even when the pointer is outside it,
        /// which is how mouseDownHandler sees outside clicks. The null-conditional skips capture
        /// before load.
        /// </summary>
        private void toggleButtonChecked(object sender, RoutedEventArgs e)
        {
	        IsOpen = true;
	        _container?.CaptureMouse();
        }

        /// <summary>
        /// Attached to MouseUp in OnLoaded. The inside test uses strict bounds: with a 200×100
        /// container, (250, 40) and (0, 40) count as outside and close the drop-down, while (100,
        /// 40) counts as inside.
        /// </summary>
        private void mouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(_container);

            if (point.X > 0
                && point.X < _container.ActualWidth
                && point.Y > 0
                && point.Y < _container.ActualHeight)
            {
                // Because the container holds capture, input arrives here instead of at the
                // element under the pointer. The hit test and the walk up the visual tree find the
                // nearest CheckBox or Button and act for it.
                var hit = VisualTreeHelper.HitTest(_container, e.GetPosition(_container));
                DependencyObject o = hit.VisualHit;
                while (o != null)
                {
                    if (o is CheckBox)
                    {
                        var checkBox = o as CheckBox;
                        // Toggles the box: checked becomes unchecked, while unchecked or
                        // indeterminate (null) becomes checked.
                        if (checkBox.IsChecked != null)
                        {
                            if ((bool) checkBox.IsChecked)
                            {
                                checkBox.IsChecked = false;
                                return;
                            }

                            checkBox.IsChecked = true;
                            return;
                        }
                        checkBox.IsChecked = true;
                        return;
                    }
                    if (o is Button)
                    {
                        var button = o as Button;
                        // Runs the button's Command only when CanExecute allows it; either way the
                        // walk stops at the first Button.
                        if (button.Command != null && button.Command.CanExecute(button.CommandParameter))
                        {
                            button.Command.Execute(button.CommandParameter);    
                            return;
                        }
                        return;
                    }
                    else if (o is Visual)
                    {
                        // A non-Visual ancestor or a throwing GetParent ends the walk without
                        // acting. Reaching the root (null) ends the loop the same way.
                        try
                        {
                            o = VisualTreeHelper.GetParent(o as Visual);
                        }
                        catch
                        {
                            return;
                        }                        
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // Handled stops the outside click from reaching anything else. Unchecking the
                // ToggleButton keeps it in step, so the next click checks it and raises Checked
                // again.
                e.Handled = true;
                IsOpen = false;
                ToggleButton.IsChecked = false;
                _container.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Moves the Checked subscription from the old button to the new one. A null on either side
        /// is skipped, so clearing the property only unsubscribes.
        /// </summary>
        private static void toggleButtonChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
	        var dropDown = sender as DropDown;

	        if (args.OldValue is ToggleButton oldToggleButton)
	        {
		        oldToggleButton.Checked -= dropDown.toggleButtonChecked;
	        }

	        if (args.NewValue is ToggleButton newToggleButton)
	        {
		        newToggleButton.Checked += dropDown.toggleButtonChecked;
	        }
        }
        
        private static void isOpenChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var dropDown = sender as DropDown;
            var newValue = (bool) args.NewValue;
            // Before OnLoaded _popup is still null; OnLoaded applies the value then.
            if (dropDown._popup != null)
            {
                dropDown._popup.IsOpen = newValue;
            }
        }
    }
}
