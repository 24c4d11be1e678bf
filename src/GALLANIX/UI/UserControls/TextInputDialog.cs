/*
 * Text-entry dialog with a title, an optional message, a text box and two configurable buttons.
 * Show(options) stores the left and right commands, clears the box, sets the button labels and
 * styles, and makes the control visible; the simpler Show overload only builds options from a
 * title and two callbacks. The left button passes the typed text to its command, while the right
 * button and a press outside the content pass null to theirs. Every path, including the close
 * button, then collapses the control. OnInitialized must have run first, since it finds the parts,
 * captures the left button's original style and hooks the handlers.
 */
using GALLANIX.MVVM;
using Noesis;
using EventArgs = Noesis.EventArgs;
using System;

namespace GALLANIX.UI.UserControls
{
    public class TextInputDialog : NoesisUserControl, ITextInputDialogPresenter
    {
        private Button _leftButton = null;
        private Button _rightButton = null;
        private Button _closeButton = null;
        private TextBlock _title = null;
        private TextBlock _text = null;
        private Action<string> _onComplete;
        /// <summary>
        /// Every cancel path calls this with null rather than the typed text.
        /// </summary>
        private Action<string> _onCancel;

        private FrameworkElement _container;
        private FrameworkElement _content;
        private TextBox _textBox;
        /// <summary>
        /// The left button's style as loaded, kept so that a button highlighted in one Show can be
        /// restored in the next.
        /// </summary>
        private Style _standardButtonStyle;
        private Style _highlightedButtonStyle;

        public GALLANIX.Localization.Localizator Localizator { get; set; }

        public TextInputDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/TextInputDialog/TextInputDialog.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            Visibility = Visibility.Hidden;
            _leftButton = this.FindName("LeftButton") as Button;
            _rightButton = this.FindName("RightButton") as Button;
            _closeButton = this.FindName("CloseButton") as Button;
            _title = this.FindName("Title") as TextBlock;
            _text = this.FindName("Text") as TextBlock;

            _leftButton.Click += onLeftButtonClick;
            _rightButton.Click += onRightButtonClick;

            _container = this.FindName("Container") as FrameworkElement;
            _content = this.FindName("Content") as FrameworkElement;
            _textBox = this.FindName("TextBox") as TextBox;

            // Style resource applied to buttons whose command description asks for highlighting.
            _highlightedButtonStyle = this.FindResource("WindowDeleteButtonStyle") as Style;
            _standardButtonStyle = _leftButton.Style;

            _container.MouseDown += mouseDownOnContainer;
            _closeButton.Click += onCloseButtonClick;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            if (_container != null)
            {
                _container.MouseDown -= mouseDownOnContainer;
            }

            if (_closeButton != null)
            {
                _closeButton.Click -= onCloseButtonClick;
            }

            if (_leftButton != null)
            {
                _leftButton.Click -= onLeftButtonClick;
            }
            if (_rightButton != null)
            {
                _rightButton.Click -= onRightButtonClick;
            }

            _leftButton = null;
            _rightButton = null;
            _closeButton = null;
            _title = null;
            _container = null;
            _content = null;
            _textBox = null;
        }

        public void Show(string title, Action<string> onComplete, Action onCancel)
        {
            // Only the title and the two commands are set, so the other options keep their
            // defaults. The right command ignores its text argument and calls onCancel only when
            // one was given.
            Show(new TextInputDialogOptions()
            {
                Title = title,
                LeftCommandDescription = new CommandDescription<string>()
                {
                    Command = onComplete,
                },
                RightCommandDescription = new CommandDescription<string>()
                {
                    Command = (String text) =>
                    {
                        if (onCancel != null)
                        {
                            onCancel();
                        }
                    }
                }
            });
        }

        public void Show(TextInputDialogOptions options)
        {
            // The title is shown upper-cased; an empty or null message collapses the message line.
            _title.Text = options.Title.ToUpper();
            if (string.IsNullOrEmpty(options.Text))
            {
                _text.Visibility = Visibility.Collapsed;
            }
            else
            {
                _text.Text = options.Text;
                _text.Visibility = Visibility.Visible;
            }

            // Both commands stay stored after the dialog hides and are replaced only by the next
            // Show.
            _onComplete = options.LeftCommandDescription.Command;
            _onCancel = options.RightCommandDescription.Command;

            Visibility = Visibility.Visible;
            // Each Show starts with an empty text box.
            _textBox.Text = "";
            
            // A button without its own label gets the localized default when a Localizator is set;
            // otherwise the given label is used, and with neither the button shows an empty
            // string. Labels are always upper-cased, so "save" shows as "SAVE".
            if (string.IsNullOrEmpty(options.LeftCommandDescription.Text) && Localizator != null)
            {
                _leftButton.Content = Localizator.GetTranslationByKey("Done_Text_CV_UI_UserControls_TextInputDialog").ToUpper();
            }
            else
            {
                _leftButton.Content = (options.LeftCommandDescription.Text ?? "").ToUpper();
            }
            if (string.IsNullOrEmpty(options.RightCommandDescription.Text) && Localizator != null)
            {
                _rightButton.Content = Localizator.GetTranslationByKey("Cancel_Text_CV_UI_UserControls_TextInputDialog").ToUpper();
            }
            else
            {
                _rightButton.Content = (options.RightCommandDescription.Text ?? "").ToUpper();

            }

            // Both button styles are set on every call, so a highlight from a previous Show does
            // not carry over.
            if (options.LeftCommandDescription.Highlight)
                _leftButton.Style = _highlightedButtonStyle;
            else
                _leftButton.Style = _standardButtonStyle;
            if (options.RightCommandDescription.Highlight)
                _rightButton.Style = _highlightedButtonStyle;
            else
                _rightButton.Style = _standardButtonStyle;

            // The text box is focused automatically everywhere except on iPhone and Android
            // players.
            if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
                _textBox.Focus();
        }

        private void mouseDownOnContainer(object sender, MouseButtonEventArgs args)
        {
            if (!_content.IsRelativePointInside(args.GetPosition(_content)))
            {
                if (_onCancel != null)
                {
                    // An outside press cancels with null text, the same as the right button.
                    _onCancel(null);
                }
                hide();
            }
        }

        private void onLeftButtonClick(object sender, RoutedEventArgs args)
        {
            if (_onComplete != null)
            {
                _onComplete(_textBox.Text);
            }
            hide();
        }

        private void onRightButtonClick(object sender, RoutedEventArgs args)
        {
            if (_onCancel != null)
            {
                _onCancel(null);
            }
            hide();
        }

        private void onCloseButtonClick(object sender, RoutedEventArgs args)
        {
            hide();
        }

        private void hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
