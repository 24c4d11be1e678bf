// Stand-in for NoesisGUI's controls (Noesis.Control and the content, button, toggle, list, tree
// and text controls). The state changes raise their events as a user's input would: Click,
// Checked/Unchecked, SelectionChanged, Expanded, TextChanged, PasswordChanged.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

namespace Noesis
{
    /// <summary>
    /// A control, optionally with a ControlTemplate whose root becomes its first visual child.
    /// </summary>
    public class Control : FrameworkElement
    {
        private ControlTemplate _template;
        private FrameworkElement _templateRoot;

        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public ControlTemplate Template
        {
            get { return _template; }
            set
            {
                _template = value;
                ReplaceChild(ref _templateRoot, value?.LoadContent(null));
            }
        }

        /// <summary>
        /// The element of that name in this control's template, or null.
        /// </summary>
        protected DependencyObject GetTemplateChild(string childName)
        {
            return _templateRoot?.FindName(childName) as DependencyObject;
        }

        internal override void CollectChildren(List<UIElement> children)
        {
            if (_templateRoot != null)
            {
                children.Add(_templateRoot);
            }
        }
    }

    /// <summary>
    /// A control with one piece of content: an element becomes its child; other content is shown
    /// through ContentTemplate when one is set.
    /// </summary>
    public class ContentControl : Control
    {
        private object _content;
        private DataTemplate _contentTemplate;
        private UIElement _contentVisual;

        public object Content
        {
            get { return _content; }
            set
            {
                if (!Equals(_content, value))
                {
                    ReplaceChild(ref _contentVisual, ContentPresenter.MakeContentVisual(value, _contentTemplate));
                    _content = value;
                }
            }
        }

        public DataTemplate ContentTemplate
        {
            get { return _contentTemplate; }
            set
            {
                _contentTemplate = value;
                ReplaceChild(ref _contentVisual, ContentPresenter.MakeContentVisual(_content, _contentTemplate));
            }
        }

        internal override void CollectChildren(List<UIElement> children)
        {
            base.CollectChildren(children);
            if (_contentVisual != null)
            {
                children.Add(_contentVisual);
            }
        }
    }

    /// <summary>
    /// A composite control; the base of the views.
    /// </summary>
    public class UserControl : ContentControl
    {
    }

    /// <summary>
    /// A label.
    /// </summary>
    public class Label : ContentControl
    {
    }

    /// <summary>
    /// A control with a header and content.
    /// </summary>
    public class HeaderedContentControl : ContentControl
    {
    }

    /// <summary>
    /// A header that shows or hides its content; Expanded is raised when it opens.
    /// </summary>
    public class Expander : HeaderedContentControl
    {
        public static readonly RoutedEvent ExpandedEvent = new RoutedEvent("Expanded", RoutingStrategy.Bubble);

        private bool _isExpanded;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    if (value)
                    {
                        RaiseEvent(new RoutedEventArgs(ExpandedEvent, this));
                    }
                }
            }
        }

        public event RoutedEventHandler Expanded { add { AddHandler(ExpandedEvent, value); } remove { RemoveHandler(ExpandedEvent, value); } }
    }

    /// <summary>
    /// A scrolling area. Offsets are stored; ScrollChanged is raised when they change.
    /// </summary>
    public class ScrollViewer : ContentControl
    {
        public static readonly RoutedEvent ScrollChangedEvent = new RoutedEvent("ScrollChanged", RoutingStrategy.Bubble);

        private const float LineSize = 16f;

        public float HorizontalOffset { get; private set; }

        public float VerticalOffset { get; private set; }

        public PanningMode PanningMode { get; set; }

        public event ScrollChangedEventHandler ScrollChanged { add { AddHandler(ScrollChangedEvent, value); } remove { RemoveHandler(ScrollChangedEvent, value); } }

        public void ScrollToHorizontalOffset(float offset)
        {
            ScrollTo(offset, VerticalOffset);
        }

        public void ScrollToVerticalOffset(float offset)
        {
            ScrollTo(HorizontalOffset, offset);
        }

        public void LineLeft()
        {
            ScrollTo(HorizontalOffset - LineSize, VerticalOffset);
        }

        public void LineRight()
        {
            ScrollTo(HorizontalOffset + LineSize, VerticalOffset);
        }

        private void ScrollTo(float horizontal, float vertical)
        {
            horizontal = horizontal < 0 ? 0 : horizontal;
            vertical = vertical < 0 ? 0 : vertical;
            if (horizontal != HorizontalOffset || vertical != VerticalOffset)
            {
                HorizontalOffset = horizontal;
                VerticalOffset = vertical;
                RaiseEvent(new ScrollChangedEventArgs(ScrollChangedEvent, vertical));
            }
        }
    }

    /// <summary>
    /// Base of buttons: a click raises Click and then runs Command with CommandParameter. A press
    /// of the mouse on the button and its release over it click it.
    /// </summary>
    public class ButtonBase : ContentControl
    {
        public static readonly RoutedEvent ClickEvent = new RoutedEvent("Click", RoutingStrategy.Bubble);

        /// <summary>
        /// The button holds the mouse from the press to the release, and a release over it clicks it.
        /// </summary>
        public ButtonBase()
        {
            MouseDown += (sender, e) =>
            {
                CaptureMouse();
                e.Handled = true;
            };
            MouseUp += (sender, e) =>
            {
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                    e.Handled = true;
                    if (VisualTreeHelper.HitTest(this, e.GetPosition(this)).VisualHit != null)
                    {
                        PerformClick();
                    }
                }
            };
        }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public event RoutedEventHandler Click { add { AddHandler(ClickEvent, value); } remove { RemoveHandler(ClickEvent, value); } }

        /// <summary>
        /// Clicks the button as a user would. Nothing happens, and false is returned, when the
        /// button or an ancestor is hidden or disabled, or its command cannot execute.
        /// </summary>
        public bool PerformClick()
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (!e.IsEnabled)
                {
                    return false;
                }
            }
            if (!IsVisible || (Command != null && !Command.CanExecute(CommandParameter)))
            {
                return false;
            }
            OnClick();
            return true;
        }

        protected virtual void OnClick()
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    /// <summary>
    /// A push button.
    /// </summary>
    public class Button : ButtonBase
    {
    }

    /// <summary>
    /// A button that repeats its click while held.
    /// </summary>
    public class RepeatButton : ButtonBase
    {
    }

    /// <summary>
    /// A button that keeps a checked state. Setting IsChecked (in code or by a click) raises
    /// Checked or Unchecked when the state changes.
    /// </summary>
    public class ToggleButton : ButtonBase
    {
        public static readonly RoutedEvent CheckedEvent = new RoutedEvent("Checked", RoutingStrategy.Bubble);
        public static readonly RoutedEvent UncheckedEvent = new RoutedEvent("Unchecked", RoutingStrategy.Bubble);

        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    if (value == true)
                    {
                        OnChecked();
                        RaiseEvent(new RoutedEventArgs(CheckedEvent, this));
                    }
                    else if (value == false)
                    {
                        RaiseEvent(new RoutedEventArgs(UncheckedEvent, this));
                    }
                }
            }
        }

        public event RoutedEventHandler Checked { add { AddHandler(CheckedEvent, value); } remove { RemoveHandler(CheckedEvent, value); } }

        public event RoutedEventHandler Unchecked { add { AddHandler(UncheckedEvent, value); } remove { RemoveHandler(UncheckedEvent, value); } }

        /// <summary>
        /// The state flips before Click is raised.
        /// </summary>
        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        protected virtual void OnToggle()
        {
            IsChecked = IsChecked != true;
        }

        internal virtual void OnChecked()
        {
        }
    }

    /// <summary>
    /// A check box.
    /// </summary>
    public class CheckBox : ToggleButton
    {
    }

    /// <summary>
    /// A radio button: a click only checks it, and checking it unchecks the radio buttons beside it
    /// (same parent).
    /// </summary>
    public class RadioButton : ToggleButton
    {
        protected override void OnToggle()
        {
            IsChecked = true;
        }

        internal override void OnChecked()
        {
            if (VisualParent == null)
            {
                return;
            }
            foreach (UIElement sibling in VisualParent.GetChildren())
            {
                if (sibling != this && sibling is RadioButton radioButton)
                {
                    radioButton.IsChecked = false;
                }
            }
        }
    }

    /// <summary>
    /// A control that shows a list of items: Items, or ItemsSource when set. Items that are not
    /// elements get a generated container (with ItemTemplate) as visual child. ItemsSource bound in
    /// XAML is read from the DataContext each time the items are needed.
    /// </summary>
    public class ItemsControl : Control
    {
        private readonly List<KeyValuePair<object, UIElement>> _containers = new List<KeyValuePair<object, UIElement>>();
        private IEnumerable _itemsSource;
        private DataTemplate _itemTemplate;

        public ItemsControl()
        {
            Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; }

        internal string ItemsSourcePath { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource ?? ReadPath(DataContext, ItemsSourcePath) as IEnumerable; }
            set
            {
                _itemsSource = value;
                OnItemsChanged();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set
            {
                _itemTemplate = value;
                foreach (KeyValuePair<object, UIElement> pair in _containers)
                {
                    DetachChild(pair.Value);
                }
                _containers.Clear();
                SyncContainers();
            }
        }

        internal virtual void OnItemsChanged()
        {
            SyncContainers();
        }

        /// <summary>
        /// The value that a dotted property path reaches from source, or null.
        /// </summary>
        private static object ReadPath(object source, string path)
        {
            foreach (string name in path?.Split('.') ?? new string[0])
            {
                source = source?.GetType().GetProperty(name)?.GetValue(source);
            }
            return path == null ? null : source;
        }

        internal virtual FrameworkElement CreateContainer()
        {
            return new ContentPresenter();
        }

        internal int IndexOfContainer(UIElement container)
        {
            SyncContainers();
            return _containers.FindIndex(pair => pair.Value == container);
        }

        internal override void CollectChildren(List<UIElement> children)
        {
            base.CollectChildren(children);
            SyncContainers();
            foreach (KeyValuePair<object, UIElement> pair in _containers)
            {
                children.Add(pair.Value);
            }
        }

        /// <summary>
        /// Brings the containers in line with the items, keeping the container of an item that
        /// stays.
        /// </summary>
        private void SyncContainers()
        {
            List<object> items = Items.ToList();
            bool same = items.Count == _containers.Count;
            for (int i = 0; same && i < items.Count; i++)
            {
                same = Equals(items[i], _containers[i].Key);
            }
            if (same)
            {
                return;
            }
            List<KeyValuePair<object, UIElement>> old = new List<KeyValuePair<object, UIElement>>(_containers);
            List<UIElement> added = new List<UIElement>();
            _containers.Clear();
            foreach (object item in items)
            {
                int index = old.FindIndex(pair => Equals(pair.Key, item));
                if (index >= 0)
                {
                    _containers.Add(old[index]);
                    old.RemoveAt(index);
                    continue;
                }
                UIElement container = item as UIElement ?? MakeContainer(item);
                _containers.Add(new KeyValuePair<object, UIElement>(item, container));
                added.Add(container);
            }
            foreach (KeyValuePair<object, UIElement> pair in old)
            {
                DetachChild(pair.Value);
            }
            foreach (UIElement container in added)
            {
                AttachChild(container);
            }
        }

        private UIElement MakeContainer(object item)
        {
            FrameworkElement container = CreateContainer();
            container.DataContext = item;
            if (container is ContentControl contentControl)
            {
                contentControl.ContentTemplate = ItemTemplate;
                contentControl.Content = item;
            }
            else if (container is ContentPresenter presenter)
            {
                presenter.ContentTemplate = ItemTemplate;
                presenter.Content = item;
            }
            else if (container is HeaderedItemsControl headered)
            {
                headered.Header = item;
            }
            return container;
        }
    }

    /// <summary>
    /// The items of an ItemsControl. While ItemsSource is set it shows the source and cannot be
    /// changed directly.
    /// </summary>
    public class ItemCollection
    {
        private readonly ItemsControl _owner;
        private readonly List<object> _items = new List<object>();

        internal ItemCollection(ItemsControl owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _owner.ItemsSource == null ? _items.Count : ToList().Count; }
        }

        public object this[int index]
        {
            get { return _owner.ItemsSource == null ? _items[index] : ToList()[index]; }
        }

        public void Add(object item)
        {
            Local().Add(item);
            _owner.OnItemsChanged();
        }

        public void Clear()
        {
            Local().Clear();
            _owner.OnItemsChanged();
        }

        internal int IndexOf(object item)
        {
            return ToList().IndexOf(item);
        }

        internal List<object> ToList()
        {
            if (_owner.ItemsSource == null)
            {
                return new List<object>(_items);
            }
            List<object> list = new List<object>();
            foreach (object item in _owner.ItemsSource)
            {
                list.Add(item);
            }
            return list;
        }

        private List<object> Local()
        {
            if (_owner.ItemsSource != null)
            {
                throw new System.InvalidOperationException("Items cannot be changed while ItemsSource is in use.");
            }
            return _items;
        }
    }

    /// <summary>
    /// An ItemsControl with one selected item; SelectionChanged is raised when it changes.
    /// </summary>
    public class Selector : ItemsControl
    {
        public static readonly RoutedEvent SelectionChangedEvent = new RoutedEvent("SelectionChanged", RoutingStrategy.Bubble);

        private int _selectedIndex = -1;
        private object _selectedItem;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { Select(value); }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 ? _selectedItem : null; }
            set { Select(Items.IndexOf(value)); }
        }

        public event SelectionChangedEventHandler SelectionChanged { add { AddHandler(SelectionChangedEvent, value); } remove { RemoveHandler(SelectionChangedEvent, value); } }

        /// <summary>
        /// Keeps the selected item selected where it moved to; drops the selection when it is gone.
        /// </summary>
        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (_selectedIndex >= 0)
            {
                int index = _selectedIndex < Items.Count && Equals(Items[_selectedIndex], _selectedItem)
                    ? _selectedIndex
                    : Items.IndexOf(_selectedItem);
                if (index >= 0)
                {
                    _selectedIndex = index;
                }
                else
                {
                    Select(-1);
                }
            }
        }

        internal void Select(int index)
        {
            if (index < -1 || index >= Items.Count)
            {
                index = -1;
            }
            object newItem = index >= 0 ? Items[index] : null;
            if (index == _selectedIndex && Equals(newItem, SelectedItem))
            {
                return;
            }
            IList removed = _selectedIndex >= 0 ? new object[] { _selectedItem } : new object[0];
            IList added = index >= 0 ? new object[] { newItem } : new object[0];
            _selectedIndex = index;
            _selectedItem = newItem;
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }
    }

    /// <summary>
    /// A list with selection. Its generated containers are ListBoxItems.
    /// </summary>
    public class ListBox : Selector
    {
        public void UnselectAll()
        {
            Select(-1);
        }

        internal override FrameworkElement CreateContainer()
        {
            return new ListBoxItem();
        }
    }

    /// <summary>
    /// A drop-down list.
    /// </summary>
    public class ComboBox : Selector
    {
    }

    /// <summary>
    /// The container of one ListBox item; IsSelected tells whether the list has it selected.
    /// </summary>
    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// A press on the item selects it in its list.
        /// </summary>
        public ListBoxItem()
        {
            MouseDown += (sender, e) =>
            {
                if (VisualParent is Selector owner)
                {
                    owner.SelectedIndex = owner.IndexOfContainer(this);
                }
            };
        }

        public bool IsSelected
        {
            get
            {
                Selector owner = VisualParent as Selector;
                return owner != null && owner.SelectedIndex >= 0 && owner.SelectedIndex == owner.IndexOfContainer(this);
            }
        }
    }

    /// <summary>
    /// An ItemsControl with a header.
    /// </summary>
    public class HeaderedItemsControl : ItemsControl
    {
        public object Header { get; set; }
    }

    /// <summary>
    /// A tree of TreeViewItems with one selected item; SelectedItemChanged is raised when it
    /// changes.
    /// </summary>
    public class TreeView : ItemsControl
    {
        public static readonly RoutedEvent SelectedItemChangedEvent = new RoutedEvent("SelectedItemChanged", RoutingStrategy.Bubble);

        public object SelectedItem { get; private set; }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged { add { AddHandler(SelectedItemChangedEvent, value); } remove { RemoveHandler(SelectedItemChangedEvent, value); } }

        internal override FrameworkElement CreateContainer()
        {
            return new TreeViewItem();
        }

        internal void ChangeSelection(TreeViewItem item, bool selected)
        {
            object oldItem = SelectedItem;
            if (selected == (oldItem == item))
            {
                return;
            }
            (oldItem as TreeViewItem)?.SetSelected(false);
            item.SetSelected(selected);
            SelectedItem = selected ? item : null;
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldItem, SelectedItem, SelectedItemChangedEvent));
        }
    }

    /// <summary>
    /// A node of a TreeView. Setting IsExpanded to true raises Expanded; setting IsSelected
    /// changes the tree's selection.
    /// </summary>
    public class TreeViewItem : HeaderedItemsControl
    {
        public static readonly RoutedEvent ExpandedEvent = new RoutedEvent("Expanded", RoutingStrategy.Bubble);

        private bool _isExpanded;
        private bool _isSelected;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    if (value)
                    {
                        RaiseEvent(new RoutedEventArgs(ExpandedEvent, this));
                    }
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                TreeView owner = null;
                for (UIElement e = VisualParent; e != null && owner == null; e = e.VisualParent)
                {
                    owner = e as TreeView;
                }
                if (owner != null)
                {
                    owner.ChangeSelection(this, value);
                }
                else
                {
                    _isSelected = value;
                }
            }
        }

        public event RoutedEventHandler Expanded { add { AddHandler(ExpandedEvent, value); } remove { RemoveHandler(ExpandedEvent, value); } }

        internal void SetSelected(bool selected)
        {
            _isSelected = selected;
        }

        internal override FrameworkElement CreateContainer()
        {
            return new TreeViewItem();
        }
    }

    /// <summary>
    /// Base of text editing controls.
    /// </summary>
    public class TextBoxBase : Control
    {
        public bool IsReadOnly { get; set; }
    }

    /// <summary>
    /// A text box. Setting Text raises TextChanged when the text changes.
    /// </summary>
    public class TextBox : TextBoxBase
    {
        public static readonly RoutedEvent TextChangedEvent = new RoutedEvent("TextChanged", RoutingStrategy.Bubble);

        private string _text = "";

        public string Text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text != value)
                {
                    _text = value;
                    RaiseEvent(new TextChangedEventArgs(TextChangedEvent));
                }
            }
        }
    }

    /// <summary>
    /// A password box. Setting Password raises PasswordChanged when the password changes.
    /// </summary>
    public class PasswordBox : Control
    {
        public static readonly RoutedEvent PasswordChangedEvent = new RoutedEvent("PasswordChanged", RoutingStrategy.Bubble);

        private string _password = "";

        public string Password
        {
            get { return _password; }
            set
            {
                value = value ?? "";
                if (_password != value)
                {
                    _password = value;
                    RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
                }
            }
        }

        public event RoutedEventHandler PasswordChanged { add { AddHandler(PasswordChangedEvent, value); } remove { RemoveHandler(PasswordChangedEvent, value); } }
    }
}
