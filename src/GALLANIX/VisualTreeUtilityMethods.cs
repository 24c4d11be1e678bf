/*
 * Walks the Noesis visual tree. It runs a depth-first search downward for the first element of an
 * exact type, and upward searches from a start element for the nearest ancestor by type, or by
 * type and name, stopping before a given end element.
 */
using Noesis;

using System;

namespace GALLANIX
{

    public static class VisualTreeUtilityMethods
    {
        /// <summary>
        /// Gets the first descendant of the element by type.
        /// Returns null if can't found such a type.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            return GetDescendantByType(element, type, false);
        }

        /// <summary>
        /// skipFirstElement excludes only the starting element; the recursive calls use the
        /// two-argument overload, so matching children are returned. Only an exact type match
        /// counts, not a derived type.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type, bool skipFirstElement)
        {
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type && !skipFirstElement)
            {
                return element;
            }

            Visual foundElement = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                // A child that is not a Visual becomes null, the recursive call returns null and
                // the loop moves on.
                foundElement = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(foundElement, type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }

        /// <summary>
        /// Start itself is tested first. The walk returns null on reaching end, which is never
        /// tested, or on passing the tree root without a match.
        /// </summary>
        public static T GetParentOfType<T>(DependencyObject start, DependencyObject end) where T : Visual
        {
            T found = null;
            var currentParent = start;
            while (currentParent != null && currentParent != end)
            {
                if (currentParent is T)
                {
                    found = currentParent as T;
                    break;
                }
                currentParent = VisualTreeHelper.GetParent(currentParent);
            }

            return found;
        }

        public static T GetParentByName<T>(DependencyObject start, DependencyObject end, string name) where T : FrameworkElement
        {
            T found = null;
            var currentParent = start;
            while (currentParent != null && currentParent != end)
            {
                if (currentParent is T && (currentParent as T).Name == name)
                { 
                    found = currentParent as T;
                    break;
                }
                currentParent = VisualTreeHelper.GetParent(currentParent);
            }

            return found;
        }

    }
}
