/*
 * Shows a panel with a title, a message and two labelled buttons, each tied to a caller-supplied
 * callback. The constructor subscribes to Initialized and then loads the XAML; OnInitialized hides
 * the control, looks up the named parts and wires their events. Show fills in the texts, stores
 * three callbacks and makes the control visible. Every way out runs the matching callback, if one
 * is set, and then collapses the control: the left button, the right button, the close button, or
 * a press on the container outside the content panel. The callbacks stay stored after hiding until
 * the next Show replaces them.
 */
namespace GALLANIX.UI.UserControls
{
    using System;
    using Localization;
    using MVVM;
    using Noesis;
    using EventArgs = Noesis.EventArgs;
    using UnityEngine;

    public class DialogBox : UserControl, IOptionDialogPresenter
    {
        private Button _leftButton;
        private Button _rightButton;
        private Button _closeButton;
        private TextBlock _title;
        private TextBlock _text;
        private Action _leftButtonClick;
        private Action _rightButtonClick;
        private Action _discard;
        private FrameworkElement _container;
        private FrameworkElement _content;
        
        public DialogBox()
        {
            // Subscribed before the XAML is loaded so the handler is attached for Initialized, and
            // OnInitialized needs the loaded named parts for its FindName lookups.
            Initialized += OnInitialized;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/DialogBox/DialogBox.xaml");
        }

        public void OnInitialized(object sender, EventArgs args)
        {
            // Starts Hidden, which still takes layout space. hide() uses Collapsed, so after the
            // first dismissal the control no longer takes part in layout.
            Visibility = Noesis.Visibility.Hidden;

            // The XAML must define these names with these types: a missing one leaves a null
            // field, and the event subscriptions below then throw.
            _leftButton = FindName("LeftButton") as Button;
            _rightButton = FindName("RightButton") as Button;
            _closeButton = FindName("CloseButton") as Button;
            _title = FindName("Title") as TextBlock;
            _text = FindName("Text") as TextBlock;
            _leftButton.Click += onLeftButtonClick;
            _rightButton.Click += onRightButtonClick;
            _container = FindName("Container") as FrameworkElement;
            _content = FindName("Content") as FrameworkElement;
            
            // Close counts as a discard: the discard callback runs, then the control hides, and
            // neither button callback is called.
            _closeButton.Click += (o, e) =>
            {
                if (_discard != null)
                {
                    _discard();
                }
                hide();
            };

            // Touch platforms listen for TouchDown and all others for MouseDown, so only one
            // outside-press handler is attached to the container.
            if (global::UnityEngine.Application.platform == RuntimePlatform.Android || global::UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _container.TouchDown += container_TouchDown;
            }
            else
            {
                _container.MouseDown += container_MouseDown;
            }
        }

        /// <summary>
        /// title, leftButtonText and rightButtonText must be non-null because ToUpper is called on
        /// them; message is shown as given. Any callback may be null, and that exit then only hides
        /// the dialog. Calling Show while visible just replaces the texts and callbacks.
        /// </summary>
        public void Show(string title,
            string message,
            string leftButtonText,
            string rightButtonText,
            Action leftButtonClick,
            Action rightButtonClick,
            Action discard)
        {
	        _title.Text = title.ToUpper();
	        _text.Text = message;
            _leftButton.Content = leftButtonText.ToUpper();
            _rightButton.Content = rightButtonText.ToUpper();
            _leftButtonClick = leftButtonClick;
            _rightButtonClick = rightButtonClick;
            _discard = discard;
            Visibility = Noesis.Visibility.Visible;
        }
        
        /// <summary>
        /// Only a press outside _content dismisses: the point is taken relative to _content and
        /// IsRelativePointInside decides. Setting Handled stops later handlers of the press, and
        /// discard runs before hide.
        /// </summary>
        private void container_MouseDown(object sender, MouseButtonEventArgs args)
        {
            if (! _content.IsRelativePointInside(args.GetPosition(_content)))
            {
                args.Handled = true;

                if ( _discard != null)
                {
                    _discard();
                }
                hide();
            }
        }
        
        /// <summary>
        /// Touch counterpart of container_MouseDown, with the same dismissal rule and order.
        /// </summary>
        private void container_TouchDown(object sender, TouchEventArgs args)
        {
            if (! _content.IsRelativePointInside(args.GetTouchPoint(_content)))
            {
                args.Handled = true;

                if (_discard != null)
                {
                    _discard();
                }
                hide();
            }
        }

        /// <summary>
        /// The callback runs before hide(), so if a callback calls Show again, the collapse that
        /// follows hides the dialog it just showed.
        /// </summary>
        private void onLeftButtonClick(object sender, RoutedEventArgs args)
        {
            if (_leftButtonClick != null)
            {
                _leftButtonClick();
            }
            hide();
        }
        
        private void onRightButtonClick(object sender, RoutedEventArgs args)
        {
            if (_rightButtonClick != null)
            {
                _rightButtonClick();
            }
            hide();
        }

        private void hide()
        {
            Visibility = Noesis.Visibility.Collapsed;
        }
    }
}
