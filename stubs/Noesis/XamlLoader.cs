// Stand-in for NoesisGUI's XAML parser: builds elements from a XAML file with System.Xml.
// Presentation elements are Noesis types; clr-namespace prefixes name project types. Markup
// extensions ({Binding}, {StaticResource}...) are not evaluated and are skipped, except an
// ItemsControl's ItemsSource="{Binding Path}", which reads that path of its DataContext, and
// {Binding ElementName=X} on a property that takes an element, which is set to the element X.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;
using System.Xml.Linq;

namespace Noesis
{
    /// <summary>
    /// One XAML load: the elements it builds share one name scope, set on the root.
    /// </summary>
    internal sealed class XamlLoader
    {
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly Dictionary<XName, Type> _types = new Dictionary<XName, Type>();

        private readonly string _path;
        private readonly Dictionary<string, object> _nameScope = new Dictionary<string, object>();
        private readonly List<Action> _elementBindings = new List<Action>();

        private XamlLoader(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Loads the file into component, or into a new root when component is null.
        /// </summary>
        internal static object Load(object component, string xamlPath)
        {
            string fullPath = System.IO.Path.Combine(AppContext.BaseDirectory, xamlPath);
            XDocument document = XDocument.Load(fullPath, LoadOptions.SetLineInfo);
            return new XamlLoader(xamlPath).Build(document.Root, component, true);
        }

        internal static FrameworkElement LoadTemplate(XElement visualTree, string path)
        {
            XamlLoader loader = new XamlLoader(path);
            FrameworkElement root = loader.Build(visualTree, null, true) as FrameworkElement;
            if (root == null)
            {
                throw loader.Error(visualTree, "a template's root must be a FrameworkElement");
            }
            return root;
        }

        private object Build(XElement element, object instance, bool isRoot)
        {
            Type type = ResolveType(element.Name, element);
            if (instance != null && !type.IsInstanceOfType(instance))
            {
                throw Error(element, $"root {type.Name} does not fit {instance.GetType().Name}");
            }
            if (typeof(FrameworkTemplate).IsAssignableFrom(type))
            {
                FrameworkTemplate template = (FrameworkTemplate)Create(type, element);
                // Only the first child that is not a property element becomes the template's tree.
                // The template element's own attributes and property elements, such as TargetType,
                // Triggers or Resources, are never read here, because Build returns before its
                // attribute loop. NoesisGUI reads and applies them.
                template.VisualTree = element.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains('.'));
                template.SourcePath = _path;
                return template;
            }
            if (instance == null && !element.HasElements && element.Value.Trim().Length > 0 && IsTextType(type))
            {
                return Convert(element.Value.Trim(), type, element);
            }
            instance = instance ?? Create(type, element);
            if (isRoot && instance is FrameworkElement root)
            {
                root.NameScope = _nameScope;
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                SetAttribute(instance, attribute, element);
            }
            foreach (XNode node in element.Nodes())
            {
                if (node is XElement child)
                {
                    if (child.Name.LocalName.Contains('.'))
                    {
                        SetPropertyElement(instance, child);
                    }
                    else
                    {
                        AddContent(instance, Build(child, null, false), child);
                    }
                }
                else if (node is XText text && text.Value.Trim().Length > 0)
                {
                    AddText(instance, text.Value.Trim(), element);
                }
            }
            if (isRoot)
            {
                _elementBindings.ForEach(bind => bind());
            }
            (instance as FrameworkElement)?.RaiseInitialized();
            return instance;
        }

        private void SetAttribute(object instance, XAttribute attribute, XElement element)
        {
            if (attribute.IsNamespaceDeclaration)
            {
                return;
            }
            string ns = attribute.Name.NamespaceName;
            string name = attribute.Name.LocalName;
            if (ns == XamlNamespace || (ns.Length == 0 && name == "Name"))
            {
                // x:Key is read by the parent; x:Class and the like need nothing.
                if (name == "Name")
                {
                    Register(instance, attribute.Value, element);
                }
                return;
            }
            if (ns.Length > 0 && ns != PresentationNamespace && !ns.StartsWith("clr-namespace:"))
            {
                // Design-time and compatibility attributes (d:, mc:).
                return;
            }
            string value = attribute.Value;
            if (value.StartsWith("{}"))
            {
                value = value.Substring(2);
            }
            else if (value.StartsWith("{Binding") && name == "ItemsSource" && instance is ItemsControl itemsControl)
            {
                itemsControl.ItemsSourcePath = BindingPart(value, "Path");
                return;
            }
            else if (value.StartsWith("{Binding") && BindingPart(value, "ElementName") is string elementName
                && typeof(UIElement).IsAssignableFrom(FindProperty(instance.GetType(), name)?.PropertyType ?? typeof(object)))
            {
                // Set once the whole file is read, as the element may come later in it.
                _elementBindings.Add(() => SetMember(instance, name, _nameScope.TryGetValue(elementName, out object target) ? target : throw Error(attribute, $"no element {elementName}"), attribute));
                return;
            }
            else if (value.StartsWith("{"))
            {
                return;
            }
            int dot = name.IndexOf('.');
            if (dot < 0)
            {
                SetMember(instance, name, value, attribute);
                return;
            }
            Type owner = ResolveType(XName.Get(name.Substring(0, dot), ns.Length == 0 ? element.GetDefaultNamespace().NamespaceName : ns), attribute);
            string member = name.Substring(dot + 1);
            if (owner.IsInstanceOfType(instance) && FindProperty(owner, member) != null)
            {
                SetMember(instance, member, value, attribute);
                return;
            }
            MethodInfo setter = owner.GetMethod("Set" + member, BindingFlags.Public | BindingFlags.Static);
            if (setter == null || setter.GetParameters().Length != 2)
            {
                throw Error(attribute, $"unknown attached property {name}");
            }
            setter.Invoke(null, new[] { instance, Convert(value, setter.GetParameters()[1].ParameterType, attribute) });
        }

        /// <summary>
        /// Sets a property from a string (converted to its type) or from a built object.
        /// </summary>
        private void SetMember(object instance, string name, object value, XObject at)
        {
            PropertyInfo property = FindProperty(instance.GetType(), name);
            if (property != null && property.GetSetMethod() != null)
            {
                object converted = value is string text ? Convert(text, property.PropertyType, at) : value;
                Invoke(() => property.SetValue(instance, converted));
                return;
            }
            FieldInfo field = instance.GetType().GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (instance is DependencyObject target && field?.GetValue(null) is DependencyProperty dp)
            {
                target.SetValue(dp, value is string text ? Convert(text, dp.PropertyType, at) : value);
                return;
            }
            throw Error(at, $"{instance.GetType().Name} has no settable property {name}");
        }

        /// <summary>
        /// &lt;Owner.Property&gt;: fills a collection property, or sets the property to the one
        /// object (or text) inside.
        /// </summary>
        private void SetPropertyElement(object instance, XElement propertyElement)
        {
            string name = propertyElement.Name.LocalName;
            string member = name.Substring(name.IndexOf('.') + 1);
            // The owner named before the dot is ignored, and the member is looked up on the
            // element's own type. An attached property of another type written as a property
            // element therefore finds no property here and fails in SetMember, while NoesisGUI
            // sets it through its owner type.
            PropertyInfo property = FindProperty(instance.GetType(), member);
            object current = property?.GetValue(instance);
            bool fill = property != null && property.GetSetMethod() == null
                && (current is ResourceDictionary || current is ItemCollection || current is UIElementCollection);
            if (fill)
            {
                foreach (XElement child in propertyElement.Elements())
                {
                    AddContent(current, Build(child, null, false), child);
                }
                return;
            }
            List<XElement> children = propertyElement.Elements().ToList();
            if (children.Count > 1)
            {
                throw Error(propertyElement, $"{name} takes one value");
            }
            object value = children.Count == 1 ? Build(children[0], null, false) : propertyElement.Value.Trim();
            SetMember(instance, member, value, propertyElement);
        }

        private void AddContent(object parent, object child, XElement childElement)
        {
            switch (parent)
            {
                case ResourceDictionary dictionary:
                    if (child is ResourceDictionary entries && Key(childElement) == null)
                    {
                        foreach (KeyValuePair<object, object> entry in entries.Entries)
                        {
                            dictionary[entry.Key] = entry.Value;
                        }
                        return;
                    }
                    // Every entry must carry an x:Key here. NoesisGUI keys a Style that has none
                    // by its TargetType, making it an implicit style; this stub throws for it
                    // instead.
                    dictionary[Key(childElement) ?? throw Error(childElement, "a resource needs an x:Key")] = child;
                    return;
                case Panel panel:
                    panel.Children.Add(AsElement(child, childElement));
                    return;
                case UIElementCollection collection:
                    collection.Add(AsElement(child, childElement));
                    return;
                case Decorator decorator:
                    decorator.Child = AsElement(child, childElement);
                    return;
                case Popup popup:
                    popup.Child = AsElement(child, childElement);
                    return;
                case ItemsControl itemsControl:
                    itemsControl.Items.Add(child);
                    return;
                case ItemCollection items:
                    items.Add(child);
                    return;
                case ContentControl contentControl when contentControl.Content == null:
                    contentControl.Content = child;
                    return;
                case ContentPresenter presenter when presenter.Content == null:
                    presenter.Content = child;
                    return;
                case TextBlock textBlock when child is Inline inline:
                    textBlock.Inlines.Add(inline);
                    return;
            }
            throw Error(childElement, $"{parent.GetType().Name} cannot hold {child.GetType().Name}");
        }

        private void AddText(object parent, string text, XElement element)
        {
            switch (parent)
            {
                case TextBlock textBlock:
                    textBlock.Inlines.Add(new Run { Text = text });
                    return;
                case Run run:
                    run.Text = text;
                    return;
                case TextBox textBox:
                    textBox.Text = text;
                    return;
                case ContentControl contentControl:
                    contentControl.Content = text;
                    return;
                case ContentPresenter presenter:
                    presenter.Content = text;
                    return;
            }
            throw Error(element, $"{parent.GetType().Name} cannot hold text");
        }

        private void Register(object instance, string name, XObject at)
        {
            if (_nameScope.ContainsKey(name))
            {
                throw Error(at, $"name {name} is used twice");
            }
            _nameScope[name] = instance;
            if (instance is FrameworkElement element)
            {
                element.Name = name;
            }
            else if (instance is TextElement textElement)
            {
                textElement.Name = name;
            }
        }

        /// <summary>
        /// A part of a {Binding ...} markup: "Name=value", or the first part for Path.
        /// </summary>
        private static string BindingPart(string markup, string name)
        {
            string[] parts = markup.Substring("{Binding".Length).TrimEnd('}').Split(',');
            foreach (string part in parts.Select(p => p.Trim()))
            {
                if (part.StartsWith(name + "="))
                {
                    return part.Substring(name.Length + 1).Trim();
                }
            }
            return name == "Path" && parts[0].Trim().Length > 0 && !parts[0].Contains('=') ? parts[0].Trim() : null;
        }

        private static string Key(XElement element)
        {
            return element.Attribute(XName.Get("Key", XamlNamespace))?.Value;
        }

        private UIElement AsElement(object child, XElement childElement)
        {
            return child as UIElement ?? throw Error(childElement, $"{child.GetType().Name} is not an element");
        }

        /// <summary>
        /// Presentation elements are Noesis types; "clr-namespace:Ns[;assembly=Name]" elements are
        /// types of that namespace, in the named assembly or else in any loaded one.
        /// </summary>
        private Type ResolveType(XName name, XObject at)
        {
            Type type;
            if (_types.TryGetValue(name, out type))
            {
                return type;
            }
            string ns = name.NamespaceName;
            if (ns == PresentationNamespace || ns.Length == 0)
            {
                type = typeof(GUI).Assembly.GetType("Noesis." + name.LocalName);
            }
            else if (ns.StartsWith("clr-namespace:"))
            {
                string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
                string fullName = parts[0] + "." + name.LocalName;
                string assemblyName = parts.Length > 1 && parts[1].StartsWith("assembly=") ? parts[1].Substring("assembly=".Length) : null;
                if (assemblyName != null)
                {
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                        ?? Assembly.Load(new AssemblyName(assemblyName));
                    type = assembly.GetType(fullName);
                }
                else
                {
                    type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
                }
            }
            if (type == null)
            {
                throw Error(at, $"unknown type {name.LocalName} in {ns}");
            }
            _types[name] = type;
            return type;
        }

        private object Create(Type type, XObject at)
        {
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                throw Error(at, $"{type.Name} cannot be created");
            }
            object instance = null;
            Invoke(() => instance = Activator.CreateInstance(type));
            return instance;
        }

        private static bool IsTextType(Type type)
        {
            return type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(Color) || type == typeof(Geometry);
        }

        /// <summary>
        /// Converts attribute text to the property type: text, numbers ("Auto" is NaN), bools,
        /// enums, colours and brushes (#hex or a colour name), geometry path data and points.
        /// </summary>
        private object Convert(string text, Type type, XObject at)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string) || target == typeof(object))
                {
                    return text;
                }
                if (target.IsEnum)
                {
                    return Enum.Parse(target, text, true);
                }
                if ((target == typeof(float) || target == typeof(double)) && text == "Auto")
                {
                    return System.Convert.ChangeType(float.NaN, target);
                }
                if (target == typeof(Color))
                {
                    return ParseColor(text);
                }
                if (typeof(Brush).IsAssignableFrom(target) && target.IsAssignableFrom(typeof(SolidColorBrush)))
                {
                    return new SolidColorBrush(ParseColor(text));
                }
                if (target == typeof(Geometry))
                {
                    return new Geometry(text);
                }
                if (target == typeof(Point))
                {
                    string[] xy = text.Split(',');
                    return new Point(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                }
                if (typeof(IConvertible).IsAssignableFrom(target))
                {
                    return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is IndexOutOfRangeException)
            {
                throw Error(at, $"'{text}' is not a valid {target.Name}");
            }
            // Text for a type outside the cases above that is not IConvertible ends in this error.
            // The real NoesisGUI parser reads many more types from attribute text through their
            // type converters.
            throw Error(at, $"no conversion from text to {target.Name}");
        }

        private static Color ParseColor(string text)
        {
            if (!text.StartsWith("#"))
            {
                System.Drawing.Color named = System.Drawing.Color.FromName(text);
                if (!named.IsKnownColor)
                {
                    throw new FormatException();
                }
                return Color.FromArgb(named.A, named.R, named.G, named.B);
            }
            string hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            uint value = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6)
            {
                value |= 0xFF000000;
            }
            else if (hex.Length != 8)
            {
                throw new FormatException();
            }
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// The most derived public instance property of that name.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a reflective call, rethrowing what the called code threw.
        /// </summary>
        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private Exception Error(XObject at, string message)
        {
            IXmlLineInfo line = at;
            return new InvalidOperationException($"{_path}({line.LineNumber},{line.LinePosition}): {message}");
        }
    }
}
