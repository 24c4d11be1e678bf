/*
 * Tests whether a point in the element's own coordinates lies strictly inside its rendered bounds,
 * so points on an edge count as outside.
 */
using Noesis;


namespace GALLANIX
{
    public static class FrameworkElementExtensionMethods
    {
        public static bool IsRelativePointInside(this FrameworkElement fm, Point point)
        {
            if (point.X < fm.ActualWidth && point.X > 0 && point.Y < fm.ActualHeight && point.Y > 0)
            {
                return true;
            }

            return false;
        }

    }
}
