using Noesis;

namespace NoesisExtensions.Utilities
{
    /// <summary>
    /// Treats mouse and touch input alike.
    /// </summary>
    public static class InputExtensions
    {
        /// <summary>
        /// The mouse or touch position relative to the element; (0, 0) for other input.
        /// </summary>
        public static Point GetInputPosition(this InputEventArgs args, UIElement relativeTo)
        {
            if (args is TouchEventArgs touch)
            {
                return touch.GetTouchPoint(relativeTo);
            }
            if (args is MouseEventArgs mouse)
            {
                return mouse.GetPosition(relativeTo);
            }
            return new Point();
        }

        public static bool IsTouchInput(this InputEventArgs args)
        {
            return args is TouchEventArgs;
        }

        /// <summary>
        /// The distance between two points.
        /// </summary>
        public static float Norm(this Point p1, Point p2)
        {
            return GALLANIX.NoesisHelper.Norm(p1, p2);
        }
    }
}
