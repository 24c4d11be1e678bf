// Stand-in for NoesisGUI's element base classes (Noesis.Visual, UIElement, FrameworkElement):
// the element tree with Loaded/Unloaded, routed events, inherited DataContext, name scopes and
// resources. Nothing is drawn or laid out. The host may give any element a box on the screen
// (ScreenBox, in pixels from the top left): element coordinates are then relative to the box, or
// to the nearest boxed ancestor's, and the box's size stands in for an unset Width and Height. An
// element with no box and no boxed ancestor has the screen's coordinates and no size.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Noesis
{
    /// <summary>
    /// Base of everything in the visual tree.
    /// </summary>
    public class Visual : DependencyObject
    {
    }

    /// <summary>
    /// An element in the tree: parent and children, visibility, routed events and input.
    /// </summary>
    public class UIElement : Visual
    {
        public static readonly RoutedEvent PreviewMouseDownEvent = new RoutedEvent("PreviewMouseDown", RoutingStrategy.Tunnel);
        public static readonly RoutedEvent MouseDownEvent = new RoutedEvent("MouseDown", RoutingStrategy.Bubble);
        public static readonly RoutedEvent PreviewMouseUpEvent = new RoutedEvent("PreviewMouseUp", RoutingStrategy.Tunnel);
        public static readonly RoutedEvent MouseUpEvent = new RoutedEvent("MouseUp", RoutingStrategy.Bubble);
        public static readonly RoutedEvent PreviewMouseMoveEvent = new RoutedEvent("PreviewMouseMove", RoutingStrategy.Tunnel);
        public static readonly RoutedEvent MouseMoveEvent = new RoutedEvent("MouseMove", RoutingStrategy.Bubble);
        public static readonly RoutedEvent PreviewMouseWheelEvent = new RoutedEvent("PreviewMouseWheel", RoutingStrategy.Tunnel);
        public static readonly RoutedEvent PreviewTouchDownEvent = new RoutedEvent("PreviewTouchDown", RoutingStrategy.Tunnel);
        public static readonly RoutedEvent TouchDownEvent = new RoutedEvent("TouchDown", RoutingStrategy.Bubble);
        public static readonly RoutedEvent PreviewTouchUpEvent = new RoutedEvent("PreviewTouchUp", RoutingStrategy.Tunnel);
        public static readonly RoutedEvent TouchUpEvent = new RoutedEvent("TouchUp", RoutingStrategy.Bubble);
        public static readonly RoutedEvent TouchMoveEvent = new RoutedEvent("TouchMove", RoutingStrategy.Bubble);
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent("KeyDown", RoutingStrategy.Bubble);
        public static readonly RoutedEvent KeyUpEvent = new RoutedEvent("KeyUp", RoutingStrategy.Bubble);

        private static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
            "Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        private static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled", typeof(bool), typeof(UIElement), new PropertyMetadata(true));

        private static UIElement _mouseCapture;
        private static UIElement _focused;

        private readonly Dictionary<RoutedEvent, List<Delegate>> _handlers = new Dictionary<RoutedEvent, List<Delegate>>();

        internal UIElement VisualParent { get; private set; }

        internal bool IsInLoadedTree { get; private set; }

        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// True when this element and every ancestor are Visible, and no ancestor is a closed Popup.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                for (UIElement e = this; e != null; e = e.VisualParent)
                {
                    if (e.Visibility != Visibility.Visible || (e != this && e is Popup popup && !popup.IsOpen))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Transform RenderTransform { get; set; }

        /// <summary>
        /// Where the host has placed this element on the screen (pixels, y down), or null.
        /// </summary>
        public System.Drawing.RectangleF? ScreenBox { get; set; }

        internal static UIElement MouseCaptured
        {
            get { return _mouseCapture; }
        }

        public bool IsMouseCaptured
        {
            get { return _mouseCapture == this; }
        }

        public event MouseButtonEventHandler PreviewMouseDown { add { AddHandler(PreviewMouseDownEvent, value); } remove { RemoveHandler(PreviewMouseDownEvent, value); } }

        public event MouseButtonEventHandler MouseDown { add { AddHandler(MouseDownEvent, value); } remove { RemoveHandler(MouseDownEvent, value); } }

        public event MouseButtonEventHandler PreviewMouseUp { add { AddHandler(PreviewMouseUpEvent, value); } remove { RemoveHandler(PreviewMouseUpEvent, value); } }

        public event MouseButtonEventHandler MouseUp { add { AddHandler(MouseUpEvent, value); } remove { RemoveHandler(MouseUpEvent, value); } }

        public event MouseEventHandler PreviewMouseMove { add { AddHandler(PreviewMouseMoveEvent, value); } remove { RemoveHandler(PreviewMouseMoveEvent, value); } }

        public event MouseEventHandler MouseMove { add { AddHandler(MouseMoveEvent, value); } remove { RemoveHandler(MouseMoveEvent, value); } }

        public event MouseWheelEventHandler PreviewMouseWheel { add { AddHandler(PreviewMouseWheelEvent, value); } remove { RemoveHandler(PreviewMouseWheelEvent, value); } }

        public event TouchEventHandler PreviewTouchDown { add { AddHandler(PreviewTouchDownEvent, value); } remove { RemoveHandler(PreviewTouchDownEvent, value); } }

        public event TouchEventHandler TouchDown { add { AddHandler(TouchDownEvent, value); } remove { RemoveHandler(TouchDownEvent, value); } }

        public event TouchEventHandler PreviewTouchUp { add { AddHandler(PreviewTouchUpEvent, value); } remove { RemoveHandler(PreviewTouchUpEvent, value); } }

        public event TouchEventHandler TouchUp { add { AddHandler(TouchUpEvent, value); } remove { RemoveHandler(TouchUpEvent, value); } }

        public event TouchEventHandler TouchMove { add { AddHandler(TouchMoveEvent, value); } remove { RemoveHandler(TouchMoveEvent, value); } }

        public event KeyEventHandler KeyDown { add { AddHandler(KeyDownEvent, value); } remove { RemoveHandler(KeyDownEvent, value); } }

        public event KeyEventHandler KeyUp { add { AddHandler(KeyUpEvent, value); } remove { RemoveHandler(KeyUpEvent, value); } }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            List<Delegate> list;
            if (!_handlers.TryGetValue(routedEvent, out list))
            {
                list = new List<Delegate>();
                _handlers[routedEvent] = list;
            }
            list.Add(handler);
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            List<Delegate> list;
            if (handler != null && _handlers.TryGetValue(routedEvent, out list))
            {
                int index = list.LastIndexOf(handler);
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Raises e.RoutedEvent on this element: a direct event only here, a bubbling one from here
        /// up to the root, a tunnelling one from the root down to here. Handlers run with the
        /// element they are attached to as sender; a handler that sets Handled ends the route.
        /// </summary>
        public void RaiseEvent(RoutedEventArgs e)
        {
            if (e.Source == null)
            {
                e.Source = this;
            }
            List<UIElement> route = new List<UIElement>();
            for (UIElement element = this; element != null; element = element.VisualParent)
            {
                route.Add(element);
                if (e.RoutedEvent.RoutingStrategy == RoutingStrategy.Direct)
                {
                    break;
                }
            }
            if (e.RoutedEvent.RoutingStrategy == RoutingStrategy.Tunnel)
            {
                route.Reverse();
            }
            foreach (UIElement element in route)
            {
                List<Delegate> list;
                if (!element._handlers.TryGetValue(e.RoutedEvent, out list))
                {
                    continue;
                }
                foreach (Delegate handler in list.ToArray())
                {
                    if (e.Handled)
                    {
                        return;
                    }
                    Invoke(handler, element, e);
                }
            }
        }

        /// <summary>
        /// Takes the keyboard focus. A text box that gets it calls the software keyboard callback.
        /// </summary>
        public bool Focus()
        {
            if (_focused != this)
            {
                if (_focused is TextBoxBase || _focused is PasswordBox)
                {
                    GUI.SoftwareKeyboard?.Invoke(_focused, false);
                }
                _focused = this;
                if (this is TextBoxBase || this is PasswordBox)
                {
                    GUI.SoftwareKeyboard?.Invoke(this, true);
                }
            }
            return true;
        }

        public bool CaptureMouse()
        {
            _mouseCapture = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            if (_mouseCapture == this)
            {
                _mouseCapture = null;
            }
        }

        public bool CaptureTouch(TouchDevice touchDevice)
        {
            return true;
        }

        public void ReleaseAllTouchCaptures()
        {
        }

        /// <summary>
        /// Element coordinates are relative to the top left of this element's box, or its nearest
        /// boxed ancestor's, else to the screen's.
        /// </summary>
        public Point PointToScreen(Point point)
        {
            Point origin = ScreenOrigin();
            return new Point(point.X + origin.X, point.Y + origin.Y);
        }

        public Point PointFromScreen(Point point)
        {
            Point origin = ScreenOrigin();
            return new Point(point.X - origin.X, point.Y - origin.Y);
        }

        private Point ScreenOrigin()
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (e.ScreenBox is System.Drawing.RectangleF box)
                {
                    return new Point(box.X, box.Y);
                }
            }
            return new Point();
        }

        /// <summary>
        /// Adds this element's visual children, in order.
        /// </summary>
        internal virtual void CollectChildren(List<UIElement> children)
        {
        }

        internal List<UIElement> GetChildren()
        {
            List<UIElement> children = new List<UIElement>();
            CollectChildren(children);
            return children;
        }

        /// <summary>
        /// Puts newChild in the field in place of the old child, raising Unloaded and Loaded as
        /// they leave and join a loaded tree.
        /// </summary>
        internal void ReplaceChild<T>(ref T field, T newChild) where T : UIElement
        {
            if (field == newChild)
            {
                return;
            }
            CheckCanAttach(newChild);
            T oldChild = field;
            field = newChild;
            DetachChild(oldChild);
            AttachChild(newChild);
        }

        internal static void CheckCanAttach(UIElement child)
        {
            if (child != null && child.VisualParent != null)
            {
                throw new InvalidOperationException($"{child.GetType().Name} already has a parent ({child.VisualParent.GetType().Name}); detach it first.");
            }
        }

        internal void AttachChild(UIElement child)
        {
            if (child == null)
            {
                return;
            }
            CheckCanAttach(child);
            child.VisualParent = this;
            if (IsInLoadedTree)
            {
                child.SetTreeLoaded(true);
            }
        }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.VisualParent != this)
            {
                return;
            }
            child.VisualParent = null;
            child.SetTreeLoaded(false);
        }

        /// <summary>
        /// Marks this element and its subtree as part of a loaded tree (parent first) or no longer
        /// part of one, raising Loaded or Unloaded on each element whose state changes.
        /// </summary>
        internal void SetTreeLoaded(bool loaded)
        {
            if (IsInLoadedTree == loaded)
            {
                return;
            }
            IsInLoadedTree = loaded;
            if (!loaded && _mouseCapture == this)
            {
                _mouseCapture = null;
            }
            OnTreeLoadedChanged(loaded);
            foreach (UIElement child in GetChildren())
            {
                if (child.VisualParent == this)
                {
                    child.SetTreeLoaded(loaded);
                }
            }
        }

        internal virtual void OnTreeLoadedChanged(bool loaded)
        {
        }

        private static void Invoke(Delegate handler, object sender, RoutedEventArgs e)
        {
            try
            {
                handler.DynamicInvoke(sender, e);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    /// <summary>
    /// An element with name, size, data context, resources and lifetime events.
    /// </summary>
    public class FrameworkElement : UIElement
    {
        public static readonly RoutedEvent LoadedEvent = new RoutedEvent("Loaded", RoutingStrategy.Direct);
        public static readonly RoutedEvent UnloadedEvent = new RoutedEvent("Unloaded", RoutingStrategy.Direct);
        public static readonly RoutedEvent SizeChangedEvent = new RoutedEvent("SizeChanged", RoutingStrategy.Direct);

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof(float), typeof(FrameworkElement), new PropertyMetadata(float.NaN, OnSizeChanged));
        private static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            "Height", typeof(float), typeof(FrameworkElement), new PropertyMetadata(float.NaN, OnSizeChanged));

        protected static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register(
            "DefaultStyleKey", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));

        private object _dataContext;
        private bool _hasDataContext;
        private ResourceDictionary _resources;

        /// <summary>
        /// Names registered by the XAML load that made this element its root.
        /// </summary>
        internal Dictionary<string, object> NameScope { get; set; }

        public string Name { get; set; }

        public object Tag { get; set; }

        public Style Style { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        public float Width
        {
            get { return (float)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public float Height
        {
            get { return (float)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        /// <summary>
        /// Width when it is set, else the width of the element's box, else 0: there is no layout.
        /// </summary>
        public float ActualWidth
        {
            get { return float.IsNaN(Width) ? ScreenBox?.Width ?? 0 : Width; }
        }

        public float ActualHeight
        {
            get { return float.IsNaN(Height) ? ScreenBox?.Height ?? 0 : Height; }
        }

        /// <summary>
        /// The value set on this element, or else the nearest ancestor's.
        /// </summary>
        public object DataContext
        {
            get
            {
                for (UIElement e = this; e != null; e = e.VisualParent)
                {
                    if (e is FrameworkElement fe && fe._hasDataContext)
                    {
                        return fe._dataContext;
                    }
                }
                return null;
            }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
            }
        }

        public bool IsLoaded
        {
            get { return IsInLoadedTree; }
        }

        internal bool IsInitialized { get; private set; }

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
        }

        public event EventHandler Initialized;

        public event RoutedEventHandler Loaded { add { AddHandler(LoadedEvent, value); } remove { RemoveHandler(LoadedEvent, value); } }

        public event RoutedEventHandler Unloaded { add { AddHandler(UnloadedEvent, value); } remove { RemoveHandler(UnloadedEvent, value); } }

        public event SizeChangedEventHandler SizeChanged { add { AddHandler(SizeChangedEvent, value); } remove { RemoveHandler(SizeChangedEvent, value); } }

        /// <summary>
        /// Looks the name up in the name scope of the nearest XAML root at or above this element.
        /// </summary>
        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (e is FrameworkElement fe && fe.NameScope != null)
                {
                    object found;
                    return fe.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the resources of this element, then of each ancestor, then the application
        /// resources. Throws when the key is nowhere.
        /// </summary>
        public object FindResource(object key)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (e is FrameworkElement fe && fe._resources != null && fe._resources.Contains(key))
                {
                    return fe._resources[key];
                }
            }
            throw new InvalidOperationException($"Resource '{key}' not found.");
        }

        /// <summary>
        /// Makes this element the root of a loaded tree (raising Loaded through it), or takes the
        /// tree down (raising Unloaded). For the host.
        /// </summary>
        public void SetLoaded(bool loaded)
        {
            SetTreeLoaded(loaded);
        }

        internal void RaiseInitialized()
        {
            if (!IsInitialized)
            {
                IsInitialized = true;
                Initialized?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override void OnTreeLoadedChanged(bool loaded)
        {
            RaiseEvent(new RoutedEventArgs(loaded ? LoadedEvent : UnloadedEvent, this));
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            element.RaiseEvent(new SizeChangedEventArgs(SizeChangedEvent, new Size(element.ActualWidth, element.ActualHeight)));
        }
    }
}
