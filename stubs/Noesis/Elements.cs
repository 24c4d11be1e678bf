// Stand-in for NoesisGUI's panels, decorators, text, shapes and other plain elements. Attached
// layout values (Grid column, Canvas position) are stored; nothing is measured or drawn.
using System.Collections.Generic;

namespace Noesis
{
    /// <summary>
    /// An element with a list of child elements.
    /// </summary>
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        public Brush Background { get; set; }

        internal override void CollectChildren(List<UIElement> children)
        {
            children.AddRange(Children.Items);
        }
    }

    /// <summary>
    /// The children of a Panel; an added child joins the tree.
    /// </summary>
    public class UIElementCollection
    {
        private readonly Panel _owner;

        internal UIElementCollection(Panel owner)
        {
            _owner = owner;
        }

        internal List<UIElement> Items { get; } = new List<UIElement>();

        public int Count
        {
            get { return Items.Count; }
        }

        public UIElement this[int index]
        {
            get { return Items[index]; }
        }

        public void Add(UIElement element)
        {
            UIElement.CheckCanAttach(element);
            Items.Add(element);
            _owner.AttachChild(element);
        }

        public void Remove(UIElement element)
        {
            if (Items.Remove(element))
            {
                _owner.DetachChild(element);
            }
        }
    }

    /// <summary>
    /// A panel of rows and columns; the column of a child is stored.
    /// </summary>
    public class Grid : Panel
    {
        private static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(int), typeof(Grid));
        private static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Register("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public static void SetColumn(UIElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        public static void SetColumnSpan(UIElement element, int value)
        {
            element.SetValue(ColumnSpanProperty, value);
        }
    }

    /// <summary>
    /// A panel that places children at stored coordinates.
    /// </summary>
    public class Canvas : Panel
    {
        private static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(float), typeof(Canvas), new PropertyMetadata(float.NaN));
        private static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(float), typeof(Canvas), new PropertyMetadata(float.NaN));

        public static void SetLeft(UIElement element, float length)
        {
            element.SetValue(LeftProperty, length);
        }

        public static void SetTop(UIElement element, float length)
        {
            element.SetValue(TopProperty, length);
        }
    }

    /// <summary>
    /// A panel of equal cells.
    /// </summary>
    public class UniformGrid : Panel
    {
        public int Columns { get; set; }
    }

    /// <summary>
    /// Base of virtualizing panels.
    /// </summary>
    public class VirtualizingPanel : Panel
    {
    }

    /// <summary>
    /// A stacking panel whose scroll owner is the nearest ScrollViewer above it.
    /// </summary>
    public class VirtualizingStackPanel : VirtualizingPanel
    {
        public ScrollViewer ScrollOwner
        {
            get
            {
                for (UIElement e = VisualParent; e != null; e = e.VisualParent)
                {
                    if (e is ScrollViewer scrollViewer)
                    {
                        return scrollViewer;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// An element with one child.
    /// </summary>
    public class Decorator : FrameworkElement
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return _child; }
            set { ReplaceChild(ref _child, value); }
        }

        internal override void CollectChildren(List<UIElement> children)
        {
            if (_child != null)
            {
                children.Add(_child);
            }
        }
    }

    /// <summary>
    /// A decorator with background and border brushes.
    /// </summary>
    public class Border : Decorator
    {
        public Brush Background { get; set; }

        public Brush BorderBrush { get; set; }
    }

    /// <summary>
    /// A decorator that scales its child.
    /// </summary>
    public class Viewbox : Decorator
    {
    }

    /// <summary>
    /// Shows Content: an element becomes its child; other content is shown through
    /// ContentTemplate when one is set.
    /// </summary>
    public class ContentPresenter : FrameworkElement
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
                    ReplaceChild(ref _contentVisual, MakeContentVisual(value, _contentTemplate));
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
                ReplaceChild(ref _contentVisual, MakeContentVisual(_content, _contentTemplate));
            }
        }

        internal static UIElement MakeContentVisual(object content, DataTemplate template)
        {
            if (content is UIElement element)
            {
                return element;
            }
            return content != null && template != null ? template.LoadContent(content) : null;
        }

        internal override void CollectChildren(List<UIElement> children)
        {
            if (_contentVisual != null)
            {
                children.Add(_contentVisual);
            }
        }
    }

    /// <summary>
    /// A pop-up holding one child; IsOpen tells whether it shows.
    /// </summary>
    public class Popup : FrameworkElement
    {
        private UIElement _child;

        public bool IsOpen { get; set; }

        public UIElement Child
        {
            get { return _child; }
            set { ReplaceChild(ref _child, value); }
        }

        internal override void CollectChildren(List<UIElement> children)
        {
            if (_child != null)
            {
                children.Add(_child);
            }
        }
    }

    /// <summary>
    /// Text. Its text is Text, or the text of its runs.
    /// </summary>
    public class TextBlock : FrameworkElement
    {
        private string _text = "";

        public string Text
        {
            get
            {
                if (Inlines.Count == 0)
                {
                    return _text;
                }
                string text = "";
                foreach (Inline inline in Inlines)
                {
                    text += (inline as Run)?.Text;
                }
                return text;
            }
            set
            {
                _text = value ?? "";
                Inlines.Clear();
            }
        }

        internal List<Inline> Inlines { get; } = new List<Inline>();

        public Brush Foreground { get; set; }

        public FontWeight FontWeight { get; set; }
    }

    /// <summary>
    /// Base of text content inside a TextBlock.
    /// </summary>
    public class TextElement : DependencyObject
    {
        public string Name { get; set; }

        public FontWeight FontWeight { get; set; }
    }

    /// <summary>
    /// Inline text content.
    /// </summary>
    public class Inline : TextElement
    {
    }

    /// <summary>
    /// A run of text.
    /// </summary>
    public class Run : Inline
    {
        public string Text { get; set; } = "";
    }

    /// <summary>
    /// An image; Source is stored.
    /// </summary>
    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    /// <summary>
    /// The thumb track of a slider; Value is stored.
    /// </summary>
    public class Track : FrameworkElement
    {
        public float Value { get; set; }
    }

    /// <summary>
    /// Base of shapes.
    /// </summary>
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }
    }

    /// <summary>
    /// A shape drawn from a geometry.
    /// </summary>
    public class Path : Shape
    {
        public Geometry Data { get; set; }
    }

    /// <summary>
    /// An ellipse.
    /// </summary>
    public class Ellipse : Shape
    {
    }

    /// <summary>
    /// A rectangle.
    /// </summary>
    public class Rectangle : Shape
    {
    }
}
