/*
 * Converts objects to and from a simple XML form by reflection. Serialize writes each non-null
 * public property as an element named after it, recursing into nested objects and into lists,
 * whose items are wrapped in elements named after their type. Deserialize creates the target, then
 * Read walks the reader, matching element names to settable public properties. It parses the text
 * of primitive, string and enum members and recurses into lists and nested models until their end
 * tag. Vector2 and Vector3 are handled through their x, y and z fields on both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Xml;

using UnityEngine;

namespace GALLANIX
{
    public class XMLSerializer
    {
        /// <summary>
        /// Backspace is not a legal character in XML 1.0, so Write strips it from strings before
        /// escaping.
        /// </summary>
        public static string BackspaceCharacter = '\b'.ToString();

        public static T Deserialize<T>(XmlReader xmlReader)
        {
            object obj = Activator.CreateInstance(typeof(T));
            // Advances past the first node, which in Serialize's output is the root element.
            xmlReader.Read();
            // No stop name is passed, so the top-level read continues to the end of the document.
            Read(obj, xmlReader, GetPublicPropertiesFromType(typeof(T)));
            return (T)obj;
        }

        public static string Serialize(object model)
        {
            StringWriter stringWriter = new StringWriter();
            // The root element takes the short type name; Deserialize does not check it.
            stringWriter.WriteLine($"<{model.GetType().Name}>");
            Write(model, stringWriter);
            stringWriter.WriteLine($"</{model.GetType().Name}>");
            return stringWriter.ToString();
        }

        /// <summary>
        /// Sets members of model from child elements. An element with no matching member is not
        /// skipped as a whole: reading continues inside it, so its children are matched against the
        /// same members.
        /// </summary>
        static void Read(object model, XmlReader xmlReader, List<FieldOrPropetyInfo> properties, string readUntilElementName = null)
        {
            while (xmlReader.Read())
            {
                if (!string.IsNullOrEmpty(readUntilElementName) && xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == readUntilElementName)
                {
                    return;
                }
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string propertyName = xmlReader.Name;
                    // Names are compared case-sensitively with the member name.
                    FieldOrPropetyInfo fieldOrProperty = properties.FirstOrDefault(x => x.Name == propertyName);
                    if (fieldOrProperty != null)
                    {
                        if (fieldOrProperty.PropertyType.Equals(typeof(short)))
                        {
                            // ReadString returns the element's text content, and the Parse calls
                            // throw on empty or malformed text.
                            fieldOrProperty.SetValue(model, short.Parse(xmlReader.ReadString()));
                        }
                        else if (fieldOrProperty.PropertyType.Equals(typeof(ushort)))
                        {
                            fieldOrProperty.SetValue(model, ushort.Parse(xmlReader.ReadString()));
                        }
                        else if (fieldOrProperty.PropertyType.Equals(typeof(int)))
                        {
                            fieldOrProperty.SetValue(model, int.Parse(xmlReader.ReadString()));
                        }
                        else if (fieldOrProperty.PropertyType.Equals(typeof(long)))
                        {
                            fieldOrProperty.SetValue(model, long.Parse(xmlReader.ReadString()));
                        }
                        else if (fieldOrProperty.PropertyType.Equals(typeof(bool)))
                        {
                            fieldOrProperty.SetValue(model, bool.Parse(xmlReader.ReadString()));
                        }
                        else if (fieldOrProperty.PropertyType.Equals(typeof(float)))
                        {
                            // Write prints floats with the current culture, which may use a comma
                            // as the decimal separator; swapping commas for points lets "3,25"
                            // parse as 3.25.
                            fieldOrProperty.SetValue(model, float.Parse(xmlReader.ReadString().Replace(',', '.'), CultureInfo.InvariantCulture));
                        }
                        else if (fieldOrProperty.PropertyType.Equals(typeof(double)))
                        {
                            fieldOrProperty.SetValue(model, double.Parse(xmlReader.ReadString().Replace(',', '.'), CultureInfo.InvariantCulture));
                        }
                        else if (fieldOrProperty.PropertyType == typeof(string))
                        {
                            // Whitespace around the text is trimmed, and the reader undoes the
                            // entity escapes that Write applied.
                            fieldOrProperty.SetValue(model, xmlReader.ReadString().Trim());
                        }
                        else if (fieldOrProperty.PropertyType.IsEnum)
                        {
                            // Enum values are matched by name, as Write produces them through
                            // ToString.
                            fieldOrProperty.SetValue(model, Enum.Parse(fieldOrProperty.PropertyType, xmlReader.ReadString()));
                        }
                        // for List<T> and T[] types
                        else if (fieldOrProperty.PropertyType.IsGenericType && fieldOrProperty.PropertyType.GetGenericTypeDefinition() == typeof(List<>) ||
                            fieldOrProperty.PropertyType.IsArray)
                        {
                            // Handle list types
                            Type itemType = fieldOrProperty.PropertyType.IsArray
                                ? fieldOrProperty.PropertyType.GetElementType()
                                : fieldOrProperty.PropertyType.GetGenericArguments()[0];
                            // Items are always gathered in a List of the item type; arrays are
                            // converted afterwards through the list's ToArray.
                            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == propertyName)
                                {
                                    break;
                                }
                                // Items are recognized by an element name equal to the item type's
                                // short name, such as Int32 for int, which matches what Write
                                // emits for items of exactly that type; other elements inside the
                                // list are passed over.
                                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == itemType.Name)
                                {
                                    // Only string, int and long items are parsed as values here;
                                    // every other item type goes through the nested-model read.
                                    if (itemType == typeof(string))
                                    {
                                        list.Add(xmlReader.ReadString().Trim());
                                    }
                                    else if (itemType == typeof(int))
                                    {
                                        list.Add(int.Parse(xmlReader.ReadString()));
                                    }
                                    else if (itemType == typeof(long))
                                    {
                                        list.Add(long.Parse(xmlReader.ReadString()));
                                    }
                                    else
                                    {
                                        var newModel = Activator.CreateInstance(itemType);
                                        // The nested read stops at the item's end tag, leaving the
                                        // reader positioned for the next item.
                                        Read(newModel, xmlReader, ResolveFieldsOrPropertiesFromType(itemType), itemType.Name);
                                        list.Add(newModel);
                                    }
                                }
                            }

                            if (fieldOrProperty.PropertyType.IsArray)
                            {
                                // ToArray is found by reflection because the list's element type
                                // is only known at run time.
                                var convertedList = list.GetType().GetMethod("ToArray").Invoke(list, null);
                                fieldOrProperty.SetValue(model, convertedList);
                            }
                            else
                            {
                                fieldOrProperty.SetValue(model, list);
                            }
                        }
                        // For models
                        else
                        {
                            // Any other type is treated as a nested model with a parameterless
                            // constructor. Value types not handled above fall here and are not
                            // parsed as values.
                            var newModel = Activator.CreateInstance(fieldOrProperty.PropertyType);
                            // For a struct such as Vector3, CreateInstance returns a boxed value;
                            // the field setters change that box, and the box is then assigned to
                            // the member.
                            Read(newModel, xmlReader, ResolveFieldsOrPropertiesFromType(fieldOrProperty.PropertyType), propertyName);
                            fieldOrProperty.SetValue(model, newModel);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Vector3 and Vector2 expose their components as public fields, so only x, y and z are
        /// selected for them; other types use settable public properties.
        /// </summary>
        static List<FieldOrPropetyInfo> ResolveFieldsOrPropertiesFromType(Type type)
        {
            if(type != null)
            {
                if (type == typeof(Vector3))
                {
                    return GetPublicFieldsFromType(typeof(Vector3), new HashSet<string> { "x", "y", "z" });
                }
                if (type == typeof(Vector2))
                {
                    return GetPublicFieldsFromType(typeof(Vector2), new HashSet<string> { "x", "y" });
                }
            }

            return GetPublicPropertiesFromType(type);
        }

        static List<FieldOrPropetyInfo> GetPublicPropertiesFromType(Type type)
        {
            // Only properties with a public setter are kept; read-only properties are still
            // written by Write but ignored when reading.
            return type.GetProperties()
                .Where(p => p.GetSetMethod() != null)
                .Select(p => new FieldOrPropetyInfo(p))
                .ToList();
        }

        static List<FieldOrPropetyInfo> GetPublicFieldsFromType(Type type, HashSet<string> fieldNames)
        {
            return type.GetFields()
                .Where(f => fieldNames.Contains(f.Name))
                .Select(p => new FieldOrPropetyInfo(p))
                .ToList();
        }

        /// <summary>
        /// Writes the content of model without its own enclosing tag, which the caller writes.
        /// </summary>
        static void Write(object model, StringWriter textWriter)
        {
            // get model type
            Type type = model.GetType();
            // if its vector3
            if (model is Vector3)
            {
                Vector3 typedModel = (Vector3)model;
                textWriter.WriteLine($"<x>{typedModel.x}</x>");
                textWriter.WriteLine($"<y>{typedModel.y}</y>");
                textWriter.WriteLine($"<z>{typedModel.z}</z>");
                return;
            }
              // if its vector2
              if (model is Vector2)
            {
                Vector2 typedModel = (Vector2)model;
                textWriter.WriteLine($"<x>{typedModel.x}</x>");
                textWriter.WriteLine($"<y>{typedModel.y}</y>");
                return;
            }

            // if its primitive type, just print the value
            if (type.IsPrimitive || type.IsEnum)
            {
                // Primitives use ToString, so bool writes True or False, which bool.Parse accepts,
                // and floats follow the current culture.
                textWriter.Write(model.ToString());
                return;
            }

            // if its a string need to escape it
            if (model is string)
            {
                var removeBackSpaceCharactersStr = ((string)model).Replace(BackspaceCharacter, string.Empty);
                // SecurityElement.Escape turns &, <, >, quote and apostrophe into entities.
                textWriter.Write(SecurityElement.Escape(removeBackSpaceCharactersStr));
                return;
            }

            // if its something like a list
            if ((model is IEnumerable && type.IsGenericType) || type.IsArray)
            {
                foreach (object item in (IEnumerable)model)
                {
                    // Each item tag uses the item's runtime type name, which Read compares with
                    // the declared item type's name.
                    textWriter.WriteLine($"<{item.GetType().Name}>");
                    Write(item, textWriter);
                    textWriter.WriteLine($"</{item.GetType().Name}>");
                }
                return;
            }

            // otherwise recursively itirate public properties
            foreach (PropertyInfo property in model.GetType().GetProperties())
            {
                // A null property value is not written, so it keeps its default when read.
                object value = property.GetGetMethod().Invoke(model, null);
                if (value == null)
                {
                    continue;
                }
                textWriter.WriteLine($"<{property.Name}>");
                Write(value, textWriter);
                textWriter.WriteLine($"</{property.Name}>");
            }
        }

    }

    /// <summary>
    /// This class aggregates ReflectionInfo of FieldInfo and PropertyInfo
    /// in order to simplify the code
    /// </summary>
    public class FieldOrPropetyInfo
    {
        /// <summary>
        /// Each constructor sets exactly one of these two, and the other members read whichever one
        /// is set.
        /// </summary>
        public FieldInfo FieldInfo { get; }
        public PropertyInfo PropertyInfo { get; }

        public FieldOrPropetyInfo(FieldInfo fieldInfo)
        {
            FieldInfo = fieldInfo;
        }

        public FieldOrPropetyInfo(PropertyInfo propertyInfo)
        {
            PropertyInfo = propertyInfo;
        }

        public string Name { get { return FieldInfo?.Name ?? PropertyInfo.Name; } }
        public Type PropertyType { get { return FieldInfo?.FieldType ?? PropertyInfo.PropertyType; } }

        /// <summary>
        /// Only one of the two branches can run, since only one info is set.
        /// </summary>
        public void SetValue(object obj, object value)
        {
            if (FieldInfo != null)
            {
                FieldInfo.SetValue(obj, value);
            }
            if (PropertyInfo != null)
            {
                PropertyInfo.SetValue(obj, value);
            }
        }
    }
}
