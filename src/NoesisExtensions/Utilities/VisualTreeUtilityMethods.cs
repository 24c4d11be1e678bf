using Noesis;

namespace NoesisExtensions.Utilities
{
    /// <summary>
    /// Searches of the element tree, usable as extension methods.
    /// </summary>
    public static class VisualTreeUtilityMethods
    {
        /// <summary>
        /// The resource of the key in the resources of the element or, depth-first, of an element
        /// below it; null when none holds it.
        /// </summary>
        public static T FindResourceInChildren<T>(this FrameworkElement element, string key) where T : class
        {
            if (element.Resources.Contains(key))
            {
                return element.Resources[key] as T;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                var found = child == null ? null : child.FindResourceInChildren<T>(key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first element of type T below the element, depth-first; null when there is none.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? child.GetChildOfType<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The start element or its nearest ancestor of type T, searched up to (not including)
        /// end, or to the root when end is null.
        /// </summary>
        public static T GetParentOfType<T>(this DependencyObject start, DependencyObject end = null) where T : Visual
        {
            return GALLANIX.VisualTreeUtilityMethods.GetParentOfType<T>(start, end);
        }

        /// <summary>
        /// Like GetParentOfType, for the element of type T with that name.
        /// </summary>
        public static T GetParentByName<T>(this DependencyObject start, DependencyObject end, string name) where T : FrameworkElement
        {
            return GALLANIX.VisualTreeUtilityMethods.GetParentByName<T>(start, end, name);
        }
    }
}
