namespace GALLANIX.MVVM
{
    /// <summary>
    /// An item of a check-box list: the wrapped item, the text shown for it and whether it is
    /// checked. Raises PropertyChanged when IsChecked or DisplayName changes.
    /// </summary>
    public class SelectableItem<T> : BaseViewModel
    {
        private bool _isChecked;
        private string _displayName;

        public SelectableItem(T item) : this(item, false)
        {
        }

        public SelectableItem(T item, bool isChecked)
        {
            Item = item;
            _isChecked = isChecked;
        }

        public T Item { get; internal set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyPropertyChanged();
            }
        }
    }
}
