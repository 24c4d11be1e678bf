/*
 * Integer spinner: a text block shows CurrentValue, and two repeat buttons step it by one between
 * MinimumValue and MaximumValue. OnLoaded finds the XAML parts, wires the buttons, sets
 * _isPostInitialized and applies the brush and editability values. Before that, every property
 * callback returns early, so values set earlier take effect only in OnLoaded, and CurrentValue is
 * shown there without clamping. After loading, changes to CurrentValue are clamped to the bounds,
 * and moving a bound past the current value drags the value with it. OnUnloaded detaches the
 * buttons and clears the flag, so changes are ignored again until the next load.
 */
using System;
using Noesis;
using NoesisExtensions.Utilities;

namespace GALLANIX.UI.UserControls
{
    public class NumberSelection : NoesisUserControl
    {
        public static DependencyProperty MinimumValueProperty = DependencyProperty.Register(
            "MinimumValue", typeof(int), typeof(NumberSelection), new PropertyMetadata(0, minimumValueChanged));

        public static DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            "MaximumValue", typeof(int), typeof(NumberSelection), new PropertyMetadata(0, maximumValueChanged));

        public static DependencyProperty CurrentValueProperty = DependencyProperty.Register(
            "CurrentValue", typeof(int), typeof(NumberSelection),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                currentValueChanged));

        public static DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable", typeof(bool), typeof(NumberSelection),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                isEditableChanged));

        public static DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(NumberSelection), new FrameworkPropertyMetadata(new SolidColorBrush(ColorFactory.FromRgb(0.0625f, 0.0625f, 0.0625f)),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                foregroundChanged));
        
        public static DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register(
            "ButtonBackground", typeof(Brush), typeof(NumberSelection), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                buttonBackgroundChanged));

        public static DependencyProperty ButtonForegroundProperty = DependencyProperty.Register(
            "ButtonForeground", typeof(Brush), typeof(NumberSelection),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                buttonForegroundChanged));

        /// <summary>
        /// True only between OnLoaded and OnUnloaded. It keeps the callbacks from touching null
        /// parts.
        /// </summary>
        private bool _isPostInitialized;

        private TextBlock _text;
        private RepeatButton _dwonButton;
        private RepeatButton _upButton;

        public int MinimumValue
        {
            get => (int) GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public int MaximumValue
        {
            get => (int) GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public int CurrentValue
        {
            get => (int) GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }
        
        public bool IsEditable
        {
            get => (bool) GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush) GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public Brush ButtonBackground
        {
            get => (Brush) GetValue(ButtonBackgroundProperty);
            set => SetValue(ButtonBackgroundProperty, value);
        }

        public Brush ButtonForeground
        {
            get => (Brush) GetValue(ButtonForegroundProperty);
            set => SetValue(ButtonForegroundProperty, value);
        }

        public NumberSelection()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, @"Assets/GALLANIX/UserControls/NumberSelection/NumberSelection.xaml");
        }

        protected override void OnLoaded(object sender2, RoutedEventArgs args)
        {
            // Direct casts: a named part of another type throws InvalidCastException here.
            _dwonButton = (RepeatButton) FindName("DownButton");
            _upButton = (RepeatButton) FindName("UpButton");
            _text = (TextBlock) FindName("Text");

            _text.Text = CurrentValue.ToString();

            _dwonButton.Click += Decrease;
            _upButton.Click += Increase;

            // Set after the text is shown and the buttons are wired. The brush and visibility
            // writes below are made directly, not through the callbacks.
            _isPostInitialized = true;

            _text.Foreground = Foreground;

            // A null button brush leaves the XAML's own brushes in place.
            if (ButtonBackground != null)
            {
                _upButton.Background = ButtonBackground;
                _dwonButton.Background = ButtonBackground;
            }

            if (ButtonForeground != null)
            {
                _upButton.Foreground = ButtonForeground;
                _dwonButton.Foreground = ButtonForeground;
            }

            // Hidden keeps the buttons' layout space while editing is off.
            if (IsEditable)
            {
                _dwonButton.Visibility = Visibility.Visible;
                _upButton.Visibility = Visibility.Visible;
            }
            else
            {
                _dwonButton.Visibility = Visibility.Hidden;
                _upButton.Visibility = Visibility.Hidden;
            }
        }

        protected override void OnUnloaded(object sender2, RoutedEventArgs args)
        {
            _dwonButton.Click -= Decrease;
            _upButton.Click -= Increase;

            _dwonButton = null;
            _upButton = null;
            _text = null;
            _isPostInitialized = false;
        }

        /// <summary>
        /// Stops only when CurrentValue equals MaximumValue. The increment re-enters
        /// currentValueChanged, which clamps and updates the text, and the explicit text write
        /// repeats that update. Example: with bounds 0 and 3, the value 2 becomes 3, and a further
        /// click returns early.
        /// </summary>
        private void Increase(object sender, RoutedEventArgs e)
        {
            if (CurrentValue == MaximumValue)
            {
                return;
            }

            CurrentValue += 1;
            _text.Text = CurrentValue.ToString();
        }

        /// <summary>
        /// Mirror of Increase against MinimumValue: with bounds 0 and 3, the value 1 becomes 0, and
        /// then clicks stop.
        /// </summary>
        private void Decrease(object sender, RoutedEventArgs e)
        {
            if (CurrentValue == MinimumValue)
            {
                return;
            }

            CurrentValue -= 1;
            _text.Text = CurrentValue.ToString();
        }

        /// <summary>
        /// An out-of-range value is replaced with the nearest bound through SetValue, which raises
        /// this callback again with the in-range value; that second pass updates the text. Example:
        /// with bounds 0 and 10, setting 14 stores 10, and the re-entered callback shows "10".
        /// </summary>
        private static void currentValueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            var newValue = Convert.ToInt32(args.NewValue);

            if (newValue > instance.MaximumValue)
            {
                instance.SetValue(CurrentValueProperty, instance.MaximumValue);

                return;
            }

            if (newValue < instance.MinimumValue)
            {
                instance.SetValue(CurrentValueProperty, instance.MinimumValue);

                return;
            }

            instance._text.Text = newValue.ToString();
        }

        /// <summary>
        /// Acts only when the new minimum exceeds CurrentValue: a current value of 3 with a new
        /// minimum of 5 sets CurrentValue to 5, and that value's callback updates the text.
        /// Lowering the minimum leaves the value alone.
        /// </summary>
        private static void minimumValueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            var newValue = Convert.ToInt32(args.NewValue);

            if (newValue > instance.CurrentValue)
            {
                instance.SetValue(CurrentValueProperty, newValue);

                return;
            }
            
        }
        
        /// <summary>
        /// Acts only when the new maximum is below CurrentValue: a current value of 8 with a new
        /// maximum of 6 sets CurrentValue to 6. Raising the maximum leaves the value alone.
        /// </summary>
        private static void maximumValueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            var newValue = Convert.ToInt32(args.NewValue);

            if (newValue < instance.CurrentValue)
            {
                instance.SetValue(CurrentValueProperty, newValue);

                return;
            }
            
        }
        
        private static void isEditableChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            if (Convert.ToBoolean(args.NewValue))
            {
                instance._dwonButton.Visibility = Visibility.Visible;
                instance._upButton.Visibility = Visibility.Visible;
            }
            else
            {
                instance._dwonButton.Visibility = Visibility.Hidden;
                instance._upButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Passes the new brush straight to the text, null included.
        /// </summary>
        private static void foregroundChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            var newValue = args.NewValue as Brush;

            instance._text.Foreground = newValue;
        }
        
        /// <summary>
        /// A null brush is ignored, so clearing ButtonBackground keeps the last brush on both
        /// buttons.
        /// </summary>
        private static void buttonBackgroundChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            var newValue = args.NewValue as Brush;
            if (newValue == null)
            {
                return;
            }

            instance._upButton.Background = newValue;
            instance._dwonButton.Background = newValue;
        }

        /// <summary>
        /// Same null rule as buttonBackgroundChanged, applied to the buttons' Foreground.
        /// </summary>
        private static void buttonForegroundChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var instance = sender as NumberSelection;

            if (!instance._isPostInitialized)
            {
                return;
            }

            var newValue = args.NewValue as Brush;
            if (newValue == null)
            {
                return;
            }

            instance._upButton.Foreground = newValue;
            instance._dwonButton.Foreground = newValue;
        }
    }
}
