/*
 * Single-choice list dialog. Show fills a list box with display strings for the given items,
 * preselects the current one and stores the completion and cancel callbacks. The left button
 * reports the selected item and hides, the right button calls cancel and hides, the close button
 * just hides, and a press on the container outside the content area cancels and hides.
 * OnInitialized must run before Show, since it finds the named parts and wires the handlers that
 * OnUnloaded later removes.
 */
using Noesis;
using EventArgs = Noesis.EventArgs;
using System;
using System.Collections.Generic;

namespace GALLANIX.UI.UserControls
{
    public class SelectionDialog : NoesisUserControl, GALLANIX.MVVM.ISelectionDialogPresenter
    {
        private Button _leftButton = null;
        private Button _rightButton = null;
        private Button _closeButton = null;
        private TextBlock _title = null;
        private ListBox _items = null;

        /// <summary>
        /// Set by Show as a closure that looks up the selected item when it runs, not when Show
        /// runs.
        /// </summary>
        private Action _onComplete;
        private Action _onCancel;

        private FrameworkElement _container;
        private FrameworkElement _content;

        public GALLANIX.Localization.Localizator Localizator { get; set; }

        public SelectionDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/SelectionDialog/SelectionDialog.xaml");
        }

        protected override void OnInitialized(object sender, EventArgs args)
        {
            Visibility = Visibility.Hidden;
            _leftButton = this.FindName("LeftButton") as Button;
            _rightButton = this.FindName("RightButton") as Button;
            _closeButton = this.FindName("CloseButton") as Button;
            _title = this.FindName("Title") as TextBlock;
            _container = this.FindName("Container") as FrameworkElement;
            _content = this.FindName("Content") as FrameworkElement;
            _items = this.FindName("Items") as ListBox;

            _leftButton.Click += onLeftButtonClick;
            _rightButton.Click += onRightButtonClick;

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
        }

        public void Show<T>(string title, T selectedItem, List<T> items, Func<T, string> displayName, Action<T> onComplete = null, Action onCancel = null)
        {
            // The title is shown upper-cased. The list box holds only strings, so the original
            // items are recovered later by index.
            _title.Text = title.ToUpper();
            Visibility = Visibility.Visible;

            _items.Items.Clear();
            for (int i = 0; i < items.Count; ++i)
            {
                _items.Items.Add(displayName(items[i]));
            }
            // FindIndex compares with Equals and returns -1 when the item is not in the list,
            // which leaves nothing selected.
            _items.SelectedIndex = items.FindIndex(x => x.Equals(selectedItem));

            // Reads SelectedIndex at click time, so the user's final choice is passed. With no
            // selection (-1), onComplete is not called, although the left button still hides the
            // dialog.
            _onComplete = () =>
            {
                if (onComplete != null && _items.SelectedIndex >= 0)
                {
                    onComplete(items[_items.SelectedIndex]);
                }
            };
            _onCancel = onCancel;
        }

        private void mouseDownOnContainer(object sender, MouseButtonEventArgs args)
        {
            // The press position is taken relative to the content element; only presses outside
            // that element cancel, so presses on the dialog body do nothing here.
            if (!_content.IsRelativePointInside(args.GetPosition(_content)))
            {
                if (_onCancel != null)
                {
                    _onCancel();
                }
                hide();
            }
        }

        private void onLeftButtonClick(object sender, RoutedEventArgs args)
        {
            if (_onComplete != null)
            {
                _onComplete();
            }
            hide();
        }

        private void onRightButtonClick(object sender, RoutedEventArgs args)
        {
            if (_onCancel != null)
            {
                _onCancel();
            }
            hide();
        }

        /// <summary>
        /// Hides without calling either callback, unlike the right button and an outside press.
        /// </summary>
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
