/*
 * Shows a progress panel with a title, a progress line and a cancel button, and gives the running
 * operation three things: a cancellation token, a progress reporter bound to the label, and a
 * completion callback. OnInitialized hides the control and looks up its named parts, so Show has
 * to come after it because every Show path writes to those parts. The completion callback and the
 * token's Canceled event both lead to Close, which only collapses the control. OnUnloaded unhooks
 * the cancel button and drops the part references.
 */
using GALLANIX.MVVM;
using Noesis;
using EventArgs = Noesis.EventArgs;
using System;

namespace GALLANIX.UI.UserControls
{
    public class ProgressDialog : NoesisUserControl, IProgressPresenter
    {
        private Button _cancelButton = null;
        private TextBlock _title = null;
        private TextBlock _progressLabel = null;
        /// <summary>
        /// Replaced on every Show call, so the cancel button and the Canceled subscription always
        /// act on the token of the latest Show.
        /// </summary>
        private CancelationToken _cancelationToken;

        public ProgressDialog()
        {
            InitializeComponent();
        }

        public GALLANIX.Localization.Localizator Localizator { get; set; }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/ProgressDialog/ProgressDialog.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            Visibility = Visibility.Hidden;
            _cancelButton = this.FindName("CancelButton") as Button;
            _title = this.FindName("Title") as TextBlock;
            _progressLabel = this.FindName("Text") as TextBlock;

            _cancelButton.Click += onCancleButtonCLick;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            if (_cancelButton != null)
            {
                _cancelButton.Click -= onCancleButtonCLick;
            }
            _cancelButton = null;
            _title = null;
            _progressLabel = null;
        }

        /// <summary>
        /// Show(title, text) disables the cancel button; this overload then re-enables it only when
        /// the options allow cancelling. The action runs synchronously with the fresh token, a
        /// ProgressReport that writes to the same label as ReportProgress, and CompletedCallback
        /// for the action to call when it finishes.
        /// </summary>
        public void Show(ProgresPresenterOptions options, Action<CancelationToken, GALLANIX.MVVM.IProgress<string>, Action> action)
        {
            Show(options.Title, string.Empty);
            _cancelButton.IsEnabled = options.CanBeCanceled;
            action(_cancelationToken, new ProgressReport(this._progressLabel), CompletedCallback);
        }

        public void Show(string title, string initialText)
        {
            // A new token per call with CanceledCallback subscribed, so raising Canceled on it
            // collapses the dialog.
            _cancelationToken = new CancelationToken();
            _cancelationToken.Canceled += CanceledCallback;
            // An empty or null title collapses the title row instead of leaving a blank line;
            // otherwise the title is shown upper-cased.
            if (string.IsNullOrEmpty(title))
            {
                _title.Visibility = Visibility.Collapsed;
            }
            else
            {
                _title.Visibility = Visibility.Visible;
                _title.Text = title.ToUpper();
            }
            Visibility = Visibility.Visible;
            if (Localizator != null)
            {
                _cancelButton.Content = Localizator.GetTranslationByKey("Cancel_Text_CV_UI_UserControls_ProgressDialog");
            }
            // The cancel button starts disabled here; only the options overload turns it back on.
            _cancelButton.IsEnabled = false;
            ReportProgress(initialText);
        }

        private void CompletedCallback()
        {
            this.Close();
        }

        private void CanceledCallback()
        {
            Close();
        }

        public void Close()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public void ReportProgress(string text)
        {
            _progressLabel.Text = text;
        }

        /// <summary>
        /// Only asks the current token to cancel; the dialog closes through the token's Canceled
        /// event, not here.
        /// </summary>
        private void onCancleButtonCLick(object sender, RoutedEventArgs args)
        {
            _cancelationToken.RequestCancelation();
        }
    }

    /// <summary>
    /// Progress reporter that writes each report straight into the given label, replacing the
    /// previous text.
    /// </summary>
    public class ProgressReport : GALLANIX.MVVM.IProgress<string>
    {
        private TextBlock _label;

        public ProgressReport(TextBlock label)
        {
            this._label = label;
        }

        public void Report(string progress)
        {
            _label.Text = progress;
        }
    }
}
