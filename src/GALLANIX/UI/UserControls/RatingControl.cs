/*
 * Star-style rating made of toggle buttons. Its integer Value is kept between 0 and 5 and shown by
 * checking the first Value buttons and unchecking the rest. A click turns the button's Tag into a
 * new Value, and the Value callback, not the click handler, then sets every button's checked
 * state. OnLoaded hooks every child of the container and OnUnloaded unhooks them.
 */
using Noesis;
using System;

namespace GALLANIX.UI.UserControls
{
    public class RatingControl : NoesisUserControl
    {
        /// <summary>
        /// Value binds two-way by default, so a click-driven change flows back to the bound source;
        /// valueChanged runs on every change, including ones made from code.
        /// </summary>
        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(RatingControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(RatingControl.valueChanged)));

        private Noesis.Panel _container;
       
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Upper bound used when clamping Value.
        /// </summary>
        private int _max = 5;

        public RatingControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/RatingControl/RatingControl.xaml");
        }

        protected override void OnLoaded(object sender, RoutedEventArgs args)
        {
            _container = this.FindName("Conatiner") as Panel;
            UIElementCollection uIElementCollection = _container.Children;
            for (int i = 0; i < uIElementCollection.Count; ++i)
            {
                ToggleButton toggleButton = uIElementCollection[i] as ToggleButton;
                toggleButton.Click += this.ClickEventHandler;
            }
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            UIElementCollection uIElementCollection = _container.Children;
            for (int i = 0; i < uIElementCollection.Count; ++i)
            {
                ToggleButton toggleButton = uIElementCollection[i] as ToggleButton;
                toggleButton.Click -= this.ClickEventHandler;
            }
            _container = null;
        }

        private void ClickEventHandler(object sender, RoutedEventArgs args)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            // The Tag holds the button's rating as text, and IsChecked is read after the click has
            // toggled it. With Value 5, clicking button 3 unchecks it and gives Value 2, and
            // valueChanged then re-checks buttons 1 and 2; clicking an unchecked button 3 gives
            // Value 3.
            int num = int.Parse(toggleButton.Tag.ToString());
            if (toggleButton.IsChecked == false)
            {
                num--;
            }
            Value = num;
        }

        private static void valueChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            RatingControl ratingControl = sender as RatingControl;
            int num = Convert.ToInt32(args.NewValue);

            // value safety checks
            if (num < 0)
            {
                // Setting the clamped value re-enters this callback with it, and that second run
                // updates the buttons; the return skips the out-of-range run. For example, 7
                // becomes 5 and -2 becomes 0.
                ratingControl.SetValue(ValueProperty, 0);
                return;
            }
            if (num > ratingControl._max)
            {
                ratingControl.SetValue(ValueProperty, ratingControl._max);
                return;
            }

            // Buttons are matched by position in the content grid: indices 0 to num-1 are checked,
            // the rest are unchecked, and children that are not toggle buttons are skipped. With
            // Value 3 and five buttons, the first three are checked.
            UIElementCollection uIElementCollection = ((sender as RatingControl).Content as Grid).Children;
            ToggleButton toggleButton = null;
            for (int i = 0; i < num; ++i)
            {
                toggleButton = uIElementCollection[i] as ToggleButton;
                if (toggleButton != null)
                {
                    toggleButton.IsChecked = true;
                }
            }

            for (int i = num; i < uIElementCollection.Count; ++i)
            {
                toggleButton = uIElementCollection[i] as ToggleButton;
                if (toggleButton != null)
                {
                    toggleButton.IsChecked = false;
                }
            }
        }
    }
}
