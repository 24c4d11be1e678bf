// Stand-in for NoesisGUI's property system (Noesis.DependencyObject, DependencyProperty and
// their metadata): a real value store with defaults, and change callbacks on real changes.
using System;
using System.Collections.Generic;

namespace Noesis
{
    /// <summary>
    /// Called inside SetValue when a property's value really changes.
    /// </summary>
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    /// <summary>
    /// An object whose dependency properties live in its own value store.
    /// </summary>
    public class DependencyObject : IDisposable
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        /// <summary>
        /// The value set on this object, or else the default of the property's metadata.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (_values.TryGetValue(dp, out value))
            {
                return value;
            }
            return dp.GetMetadata(GetType()).DefaultValue;
        }

        /// <summary>
        /// Stores the value; when it differs from the old one, runs the property's change callback
        /// before it returns. The value must be of the property's type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            dp.CheckValue(value);
            object oldValue = GetValue(dp);
            _values[dp] = value;
            if (Equals(oldValue, value))
            {
                return;
            }
            PropertyChangedCallback callback = dp.GetMetadata(GetType()).PropertyChangedCallback;
            if (callback != null)
            {
                callback(this, new DependencyPropertyChangedEventArgs(oldValue, value));
            }
        }

        /// <summary>
        /// Nothing native is held, so there is nothing to free.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A registered property: name, value type, owner type and metadata per type.
    /// </summary>
    public class DependencyProperty
    {
        private readonly Dictionary<Type, PropertyMetadata> _metadata = new Dictionary<Type, PropertyMetadata>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            _metadata[ownerType] = Complete(metadata);
        }

        internal string Name { get; }

        internal Type PropertyType { get; }

        internal Type OwnerType { get; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return new DependencyProperty(name, propertyType, ownerType, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata);
        }

        /// <summary>
        /// Gives objects of forType (and its subclasses) other metadata.
        /// </summary>
        public void OverrideMetadata(Type forType, PropertyMetadata typeMetadata)
        {
            _metadata[forType] = Complete(typeMetadata);
        }

        internal PropertyMetadata GetMetadata(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyMetadata metadata;
                if (_metadata.TryGetValue(t, out metadata))
                {
                    return metadata;
                }
            }
            return _metadata[OwnerType];
        }

        internal void CheckValue(object value)
        {
            bool fits = value == null
                ? !PropertyType.IsValueType || Nullable.GetUnderlyingType(PropertyType) != null
                : PropertyType.IsInstanceOfType(value);
            if (!fits)
            {
                throw new ArgumentException($"'{value}' is not a valid value for property '{Name}' of type {PropertyType.Name}.");
            }
        }

        /// <summary>
        /// Without a given default the default is default(T), so typed getters can unbox it.
        /// </summary>
        private PropertyMetadata Complete(PropertyMetadata metadata)
        {
            metadata = metadata ?? new PropertyMetadata();
            if (!metadata.HasDefaultValue)
            {
                metadata.DefaultValue = PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
            else
            {
                CheckValue(metadata.DefaultValue);
            }
            return metadata;
        }
    }

    /// <summary>
    /// A property's default value and change callback.
    /// </summary>
    public class PropertyMetadata
    {
        private object _defaultValue;

        public PropertyMetadata()
        {
        }

        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        internal object DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
                HasDefaultValue = true;
            }
        }

        internal PropertyChangedCallback PropertyChangedCallback { get; set; }

        internal bool HasDefaultValue { get; private set; }
    }

    /// <summary>
    /// Metadata with framework options. The options only concern bindings, which are not evaluated.
    /// </summary>
    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata()
        {
        }

        public FrameworkPropertyMetadata(object defaultValue) : base(defaultValue)
        {
        }

        public FrameworkPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
            : base(defaultValue, propertyChangedCallback)
        {
        }

        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags) : base(defaultValue)
        {
        }

        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags, PropertyChangedCallback propertyChangedCallback)
            : base(defaultValue, propertyChangedCallback)
        {
        }
    }

    /// <summary>
    /// Framework options of a property.
    /// </summary>
    [Flags]
    public enum FrameworkPropertyMetadataOptions
    {
        BindsTwoWayByDefault = 256
    }

    /// <summary>
    /// A property's old and new value.
    /// </summary>
    public struct DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }
}
