using Noesis;

using System;

namespace GALLANIX
{
    public static class VisualExtensionMethods
    {
        /// <summary>
        /// Gets the first descendant of the element by type.
        /// Returns null if can't found such a type.
        /// </summary>
        public static Visual GetDescendantByType(this Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            // Exact type match only. Subclasses of the given type are not returned.
            if (element.GetType() == type)
            {
                return element;
            }

            Visual foundElement = null;
            // The search is depth-first, so the first match in child order wins, not the
            // shallowest one.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foundElement = VisualTreeHelper.GetChild(element, i) as Visual;
                // A child that is not a Visual becomes null, and the recursive call returns null
                // for it.
                foundElement = foundElement.GetDescendantByType(type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }
    }
}
