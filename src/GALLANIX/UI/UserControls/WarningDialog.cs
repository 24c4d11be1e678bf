/*
 * Message dialog with an optional title, a message and an OK button. It can block dismissal and
 * can run a callback when it closes. Every Show overload ends in the four-argument one, which
 * fills the text, stores the discard callback and the exit flag, and makes the control visible.
 * The ShowTranslated overloads first translate title and text keys through Localizator. OK, the
 * close button and a press or touch outside the content all lead to Close, which hides the control
 * and runs the discard callback.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using Noesis;
using EventArgs = Noesis.EventArgs;
using System;

namespace GALLANIX.UI.UserControls
{
    public class WarningDialog : NoesisUserControl, IWarningDialogPresenter
    {
        private Button _okButton = null;
        private Button _closeButton = null;
        private TextBlock _title = null;
        private TextBlock _text = null;
        private FrameworkElement _container;
        private FrameworkElement _content;

        /// <summary>
        /// When false, OK, the close button and outside presses are all disabled, so only a direct
        /// call to Close dismisses the dialog.
        /// </summary>
        private bool _canExit;
        /// <summary>
        /// Runs on each Close and stays set until the next Show replaces it.
        /// </summary>
        private Action _onDiscard;

        public GALLANIX.Localization.Localizator Localizator { get; set; }

        public WarningDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/WarningDialog/WarningDialog.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            Visibility = Visibility.Hidden;
            _okButton = this.FindName("OkButton") as Button;
            _closeButton = this.FindName("CloseButton") as Button;
            _title = this.FindName("Title") as TextBlock;
            _text = this.FindName("Text") as TextBlock;
            _container = this.FindName("Container") as FrameworkElement;
            _content = this.FindName("Content") as FrameworkElement;

            // On iPhone and Android players outside presses arrive as touch events, elsewhere as
            // mouse events. OnUnloaded repeats the same test so it removes the handler that was
            // actually added.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                _container.TouchDown += containerTouchDown;
            }
            else
            {
                _container.MouseDown += containerMosueDown;
            }
            _okButton.Click += onOkButtonClick;
            _closeButton.Click += onCloseButtonClick;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            if (_container != null)
            {
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                {
                    _container.TouchDown -= containerTouchDown;
                }
                else
                {
                    _container.MouseDown -= containerMosueDown;
                }
            }

            if (_okButton != null)
            {
                _okButton.Click -= onOkButtonClick;
            }
            if (_closeButton != null)
            {
                _closeButton.Click -= onCloseButtonClick;
            }

            _okButton = null;
            _closeButton = null;
            _title = null;
            _text = null;
            _container = null;
            _content = null;
        }

        /// <summary>
        /// Shows the specified warning dialog.
        /// </summary>
        /// <param name="title">Title of warning dialog.</param>
        /// <param name="message">Message of warning dialog.</param>
        public void Show(string title, string message)
        {
            Show(title, message, true);
        }

        /// <summary>
        /// A two-argument call binds to the exact overload above, so this one is reached only with
        /// an explicit third argument; both behave the same.
        /// </summary>
        public void Show(string title, string message, bool canExit = true)
        {
            Show(title, message, null, canExit);
        }

        public void Show(string title, string message, Action discard)
        {
            Show(title, message, discard, true);
        }

        /// <summary>
        /// The discard callback and canExit are overwritten on every call, so a blocking earlier
        /// Show does not carry into the next one.
        /// </summary>
        public void Show(string title, string message, Action discard, bool canExit = true)
        {
            if (string.IsNullOrEmpty(title))
            {
                _title.Visibility = Visibility.Collapsed;
            }
            else
            {
                _title.Visibility = Visibility.Visible;
                _title.Text = title.ToUpper();
            }
            _text.Text = message;
            _onDiscard = discard;
            _canExit = canExit;
            // Without a Localizator, the OK label keeps whatever content it already had.
            if (Localizator != null)
            {
                _okButton.Content = Localizator.GetTranslationByKey("Ok_Text_CV_UI_UserControls_WarningDialog").ToUpper();
            }
            if (canExit)
            {
                _okButton.IsEnabled = true;
                _closeButton.IsEnabled = true;
            }
            else
            {
                _okButton.IsEnabled = false;
                _closeButton.IsEnabled = false;
            }
            Visibility = Visibility.Visible;
        }

        private void containerMosueDown(object sender, MouseButtonEventArgs args)
        {
            // Outside presses are ignored while canExit is false. When one is acted on, it is
            // marked handled so further routed handlers skip it.
            if (_canExit && !_content.IsRelativePointInside(args.GetPosition(_content)))
            {
                args.Handled = true;
                Close();
            }
        }

        private void containerTouchDown(object sender, TouchEventArgs args)
        {
            if (_canExit && !_content.IsRelativePointInside(args.GetTouchPoint(_content)))
            {
                args.Handled = true;
                Close();
            }
        }

        private void onOkButtonClick(object sender, RoutedEventArgs args)
        {
            Close();
        }

        private void onCloseButtonClick(object sender, RoutedEventArgs args)
        {
            Close();
        }

        /// <summary>
        /// Public so callers can dismiss a dialog shown with canExit false. Hiding comes before the
        /// callback, so a discard callback that shows another warning leaves that new warning
        /// visible.
        /// </summary>
        public void Close()
        {
            this.Visibility = Visibility.Collapsed;
            _onDiscard?.Invoke();
        }

        /// <summary>
        /// Title and text are translation keys, and Localizator must be set before any
        /// ShowTranslated overload is called.
        /// </summary>
        public void ShowTranslated(string title, string text)
        {
            Show(Localizator.GetTranslationByKey(title), Localizator.GetTranslationByKey(text));
        }

        public void ShowTranslated(string title, string text, bool canExit)
        {
            Show(Localizator.GetTranslationByKey(title), Localizator.GetTranslationByKey(text), canExit);
        }

        public void ShowTranslated(string title, string text, Action discard)
        {
            Show(Localizator.GetTranslationByKey(title), Localizator.GetTranslationByKey(text), discard);
        }

        public void ShowTranslated(string title, string text, Action discard, bool canExit)
        {
            Show(Localizator.GetTranslationByKey(title), Localizator.GetTranslationByKey(text), discard, canExit);
        }
    }
}
