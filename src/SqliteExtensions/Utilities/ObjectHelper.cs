/*
 * Shallow-copies an object by reflection: it creates a new instance through the parameterless
 * constructor, then copies each public property whose type is in a fixed set of primitives,
 * DateTime, string and int?. Any other property type throws.
 */
using System;
using System.Reflection;

namespace SqliteExtensions.Utilities
{
    public static class ObjectHelper
    {
        /// <summary>
        /// Creates a copy of the object by copying it's properties values
        /// </summary>
        /// <param name="o">The object to copy</param>
        /// <exception cref="System.NotSupportedException">Throws if the property type is not supported</exception>
        /// <returns>A copy of the object</returns>
        public static object CreateCopyOfShallowObject(object o)
        {
            // A null input returns null instead of throwing.
            if (o == null)
                return null;

            var properties = o.GetType().GetProperties();

            // Activator.CreateInstance needs a public parameterless constructor; without one it
            // throws before anything is copied.
            object copy = Activator.CreateInstance(o.GetType());

            // Each public property is visited, so every one must be settable and of a supported
            // type; one unsupported property makes the whole copy fail.
            foreach (PropertyInfo prop in properties)
            {
                if (prop.PropertyType == typeof(int))
                {
                    prop.SetValue(copy, (int)prop.GetValue(o, null), null);
                }
                else if (prop.PropertyType == typeof(long))
                {
                    prop.SetValue(copy, (long)prop.GetValue(o, null), null);
                }
                else if (prop.PropertyType == typeof(float))
                {
                    prop.SetValue(copy, (float)prop.GetValue(o, null), null);
                }
                else if (prop.PropertyType == typeof(double))
                {
                    prop.SetValue(copy, (double)prop.GetValue(o, null), null);
                }
                else if (prop.PropertyType == typeof(DateTime))
                {
                    prop.SetValue(copy, (DateTime)prop.GetValue(o, null), null);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    prop.SetValue(copy, (bool)prop.GetValue(o, null), null);
                }
                else if (prop.PropertyType == typeof(string))
                {
                    // A null string is left at the new instance's default; otherwise string.Copy
                    // stores a distinct string with the same text.
                    if(prop.GetValue(o, null) != null)
                        prop.SetValue(copy, string.Copy((string)prop.GetValue(o, null)), null);
                }
                else if (prop.PropertyType == typeof(int?))
                {
                    // A null int? stays at the new instance's default; a non-null value is unboxed
                    // to int and assigned back to the nullable property.
                    if (prop.GetValue(o, null) != null)
                        prop.SetValue(copy, (int)prop.GetValue(o, null), null);
                }
                else
                {
                    // The message reports the object's type, not the unsupported property's type.
                    throw new NotSupportedException("Not supported for type " + o.GetType().ToString());
                }
            }

            return copy;
        }
    }
}
