// Stand-in for NoesisGUI's events: routed events (direct, bubbling from the source up to the
// root, or tunnelling down to it), their argument classes and handler delegates. Mouse and touch
// points are kept in screen coordinates and given relative to an element as its box places it.
using System.Collections;

namespace Noesis
{
    public delegate void EventHandler(object sender, EventArgs e);

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);

    public delegate void TouchEventHandler(object sender, TouchEventArgs e);

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public delegate void ScrollChangedEventHandler(object sender, ScrollChangedEventArgs e);

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    /// <summary>
    /// Base of all event data.
    /// </summary>
    public class EventArgs
    {
        public static readonly EventArgs Empty = new EventArgs();
    }

    /// <summary>
    /// How a routed event travels through the tree.
    /// </summary>
    public enum RoutingStrategy
    {
        Direct,
        Bubble,
        Tunnel
    }

    /// <summary>
    /// Identifies a routed event; the element classes hold one static instance per event.
    /// </summary>
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name, RoutingStrategy routingStrategy)
        {
            Name = name;
            RoutingStrategy = routingStrategy;
        }

        public string Name { get; }

        public RoutingStrategy RoutingStrategy { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Data of a routed event. Handled stops the route.
    /// </summary>
    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs()
        {
        }

        public RoutedEventArgs(RoutedEvent routedEvent)
        {
            RoutedEvent = routedEvent;
        }

        public RoutedEventArgs(RoutedEvent routedEvent, object source)
        {
            RoutedEvent = routedEvent;
            Source = source;
        }

        public RoutedEvent RoutedEvent { get; set; }

        public object Source { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// Data of an input event.
    /// </summary>
    public class InputEventArgs : RoutedEventArgs
    {
        public InputEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    /// <summary>
    /// Pressed state of a mouse button.
    /// </summary>
    public enum MouseButtonState
    {
        Released,
        Pressed
    }

    /// <summary>
    /// Data of a mouse event: a point on the screen, given relative to an element's coordinates.
    /// </summary>
    public class MouseEventArgs : InputEventArgs
    {
        private readonly Point _position;

        public MouseEventArgs(RoutedEvent routedEvent, Point position, MouseButtonState leftButton) : base(routedEvent)
        {
            _position = position;
            LeftButton = leftButton;
        }

        public MouseButtonState LeftButton { get; }

        public Point GetPosition(UIElement relativeTo)
        {
            return relativeTo == null ? _position : relativeTo.PointFromScreen(_position);
        }
    }

    /// <summary>
    /// Data of a mouse button event.
    /// </summary>
    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(RoutedEvent routedEvent, Point position, MouseButtonState leftButton)
            : base(routedEvent, position, leftButton)
        {
        }
    }

    /// <summary>
    /// Data of a mouse wheel event.
    /// </summary>
    public class MouseWheelEventArgs : MouseEventArgs
    {
        public MouseWheelEventArgs(RoutedEvent routedEvent, Point position, int delta)
            : base(routedEvent, position, MouseButtonState.Released)
        {
            Delta = delta;
        }

        public int Delta { get; }
    }

    /// <summary>
    /// A finger on the touch screen.
    /// </summary>
    public class TouchDevice
    {
    }

    /// <summary>
    /// Data of a touch event; like the mouse position, the point is on the screen.
    /// </summary>
    public class TouchEventArgs : InputEventArgs
    {
        private readonly Point _point;

        public TouchEventArgs(RoutedEvent routedEvent, TouchDevice touchDevice, Point point) : base(routedEvent)
        {
            TouchDevice = touchDevice;
            _point = point;
        }

        public TouchDevice TouchDevice { get; }

        public Point GetTouchPoint(UIElement relativeTo)
        {
            return relativeTo == null ? _point : relativeTo.PointFromScreen(_point);
        }
    }

    /// <summary>
    /// Data of a key event.
    /// </summary>
    public class KeyEventArgs : InputEventArgs
    {
        public KeyEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    /// <summary>
    /// Data of SizeChanged.
    /// </summary>
    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public SizeChangedEventArgs(RoutedEvent routedEvent, Size newSize) : base(routedEvent)
        {
            NewSize = newSize;
        }

        public Size NewSize { get; }
    }

    /// <summary>
    /// Data of ScrollChanged.
    /// </summary>
    public class ScrollChangedEventArgs : RoutedEventArgs
    {
        public ScrollChangedEventArgs(RoutedEvent routedEvent, float verticalOffset) : base(routedEvent)
        {
            VerticalOffset = verticalOffset;
        }

        public float VerticalOffset { get; }
    }

    /// <summary>
    /// Data of SelectionChanged: the items that left and joined the selection.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; }

        public IList AddedItems { get; }
    }

    /// <summary>
    /// Data of TextChanged.
    /// </summary>
    public class TextChangedEventArgs : RoutedEventArgs
    {
        public TextChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    /// <summary>
    /// Data of an event that reports a property's old and new value.
    /// </summary>
    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue, RoutedEvent routedEvent) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
