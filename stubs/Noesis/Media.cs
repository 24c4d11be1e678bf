// Stand-in for NoesisGUI's value types, brushes, geometry, transforms, images, templates,
// resources, animation timelines and VisualTreeHelper. Nothing is drawn or animated: a begun
// Storyboard completes in the next frame, its animations jumping to their end values. The hit test
// finds elements by the screen boxes that the host sets (UIElement.ScreenBox).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Noesis
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public enum FontWeight
    {
        Normal,
        Bold
    }

    public enum PanningMode
    {
        Both,
        VerticalFirst
    }

    public enum EasingMode
    {
        EaseOut
    }

    /// <summary>
    /// A point in element coordinates.
    /// </summary>
    public struct Point : IEquatable<Point>
    {
        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public static Vector operator -(Point a, Point b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y);
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Point a, Point b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Point other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is Point other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }

    /// <summary>
    /// A displacement between two points.
    /// </summary>
    public struct Vector
    {
        public Vector(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }
    }

    /// <summary>
    /// A width and height.
    /// </summary>
    public struct Size
    {
        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }

        public float Height { get; }
    }

    /// <summary>
    /// An ARGB colour.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return FromArgb(255, r, g, b);
        }

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }

    /// <summary>
    /// Base of brushes.
    /// </summary>
    public abstract class Brush : DependencyObject
    {
    }

    /// <summary>
    /// A brush of one colour.
    /// </summary>
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString()
        {
            return Color.ToString();
        }
    }

    /// <summary>
    /// A geometry, kept as its path data.
    /// </summary>
    public class Geometry : DependencyObject
    {
        internal Geometry(string data)
        {
            Data = data;
        }

        internal string Data { get; }
    }

    /// <summary>
    /// Base of transforms.
    /// </summary>
    public class Transform : DependencyObject
    {
    }

    /// <summary>
    /// A translation by X and Y.
    /// </summary>
    public class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(float), typeof(TranslateTransform));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(float), typeof(TranslateTransform));

        public TranslateTransform()
        {
        }

        public TranslateTransform(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X
        {
            get { return (float)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public float Y
        {
            get { return (float)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
    }

    /// <summary>
    /// Base of image sources.
    /// </summary>
    public abstract class ImageSource : DependencyObject
    {
    }

    /// <summary>
    /// An image source showing a Unity texture.
    /// </summary>
    public class TextureSource : ImageSource
    {
        public TextureSource(UnityEngine.Texture texture)
        {
            Texture = texture;
        }

        internal UnityEngine.Texture Texture { get; }
    }

    /// <summary>
    /// A style. There is no styling, so it holds nothing.
    /// </summary>
    public class Style : DependencyObject
    {
    }

    /// <summary>
    /// A piece of XAML that is built anew each time it is applied, with its own name scope.
    /// </summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement VisualTree { get; set; }

        internal string SourcePath { get; set; }

        /// <summary>
        /// Builds the template's tree; a given data context is set on its root.
        /// </summary>
        internal FrameworkElement LoadContent(object dataContext)
        {
            if (VisualTree == null)
            {
                return null;
            }
            FrameworkElement root = XamlLoader.LoadTemplate(VisualTree, SourcePath);
            if (dataContext != null)
            {
                root.DataContext = dataContext;
            }
            return root;
        }
    }

    /// <summary>
    /// The visual tree of a control.
    /// </summary>
    public class ControlTemplate : FrameworkTemplate
    {
    }

    /// <summary>
    /// The visual tree of a data item.
    /// </summary>
    public class DataTemplate : FrameworkTemplate
    {
    }

    /// <summary>
    /// Resources by key.
    /// </summary>
    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> _entries = new Dictionary<object, object>();

        /// <summary>
        /// The resource of that key, or null.
        /// </summary>
        public object this[object key]
        {
            get
            {
                object value;
                return _entries.TryGetValue(key, out value) ? value : null;
            }
            set { _entries[key] = value; }
        }

        public bool Contains(object key)
        {
            return _entries.ContainsKey(key);
        }

        internal IEnumerable<KeyValuePair<object, object>> Entries
        {
            get { return _entries; }
        }
    }

    /// <summary>
    /// Base of animations; Completed is raised when one ends.
    /// </summary>
    public class Timeline : DependencyObject
    {
        public event EventHandler Completed;

        public TimeSpan? BeginTime { get; set; }

        public Duration Duration { get; set; }

        internal DependencyObject Target { get; set; }

        internal DependencyProperty TargetProperty { get; set; }

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A group of animations. Nothing is animated: Begin completes it in the next frame (the
    /// player loop's main-thread queue), unless it is begun again or paused before then. On
    /// completion each child animation with a target sets its end value there and completes, then
    /// the storyboard completes.
    /// </summary>
    public class Storyboard : Timeline
    {
        private int _run;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            element.Target = value;
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.TargetProperty = path.Property;
        }

        public void Begin()
        {
            int run = ++_run;
            UnityStub.MainThread.Post(() =>
            {
                if (run == _run)
                {
                    foreach (Timeline child in Children)
                    {
                        if (child is DoubleAnimation animation && animation.To.HasValue && child.Target != null)
                        {
                            child.Target.SetValue(child.TargetProperty, animation.To.Value);
                        }
                        child.RaiseCompleted();
                    }
                    RaiseCompleted();
                }
            });
        }

        public void Pause()
        {
            _run++;
        }
    }

    /// <summary>
    /// Base of property animations.
    /// </summary>
    public class AnimationTimeline : Timeline
    {
    }

    /// <summary>
    /// An animation of a float property.
    /// </summary>
    public class DoubleAnimation : AnimationTimeline
    {
        public float? From { get; set; }

        public float? To { get; set; }

        public EasingFunctionBase EasingFunction { get; set; }
    }

    /// <summary>
    /// A length of time.
    /// </summary>
    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; }
    }

    /// <summary>
    /// Names the property an animation changes.
    /// </summary>
    public class PropertyPath
    {
        public PropertyPath(DependencyProperty property)
        {
            Property = property;
        }

        internal DependencyProperty Property { get; }
    }

    /// <summary>
    /// Base of easing functions.
    /// </summary>
    public class EasingFunctionBase : DependencyObject
    {
        public EasingMode EasingMode { get; set; }
    }

    public class PowerEase : EasingFunctionBase
    {
    }

    public class QuinticEase : EasingFunctionBase
    {
    }

    public class CubicEase : EasingFunctionBase
    {
    }

    /// <summary>
    /// What a hit test found; VisualHit is null when nothing was hit.
    /// </summary>
    public class HitTestResult
    {
        internal HitTestResult(DependencyObject visualHit)
        {
            VisualHit = visualHit;
        }

        public DependencyObject VisualHit { get; }
    }

    /// <summary>
    /// Walks the element tree.
    /// </summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            return (reference as UIElement)?.VisualParent;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            return reference is UIElement element ? element.GetChildren().Count : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).GetChildren()[childIndex];
        }

        public static Size GetSize(Visual visual)
        {
            return visual is FrameworkElement element ? new Size(element.ActualWidth, element.ActualHeight) : new Size();
        }

        /// <summary>
        /// The deepest visible element under reference (or reference itself) whose box holds the
        /// point, given in reference's coordinates. Of overlapping children the one drawn later
        /// wins; an element with no box is never hit, but its children are searched.
        /// </summary>
        public static HitTestResult HitTest(Visual reference, Point point)
        {
            UIElement element = (UIElement)reference;
            return new HitTestResult(element.IsVisible ? Hit(element, element.PointToScreen(point)) : null);
        }

        internal static UIElement Hit(UIElement element, Point screen)
        {
            if (element.Visibility != Visibility.Visible || element is Popup popup && !popup.IsOpen)
            {
                return null;
            }
            List<UIElement> children = element.GetChildren();
            for (int i = children.Count - 1; i >= 0; i--)
            {
                UIElement hit = Hit(children[i], screen);
                if (hit != null)
                {
                    return hit;
                }
            }
            return element.ScreenBox is System.Drawing.RectangleF box && box.Contains(screen.X, screen.Y) ? element : null;
        }
    }

    /// <summary>
    /// Converts values between a binding source and target.
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
