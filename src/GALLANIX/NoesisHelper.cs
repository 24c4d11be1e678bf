using Noesis;

using UnityEngine;

namespace GALLANIX
{

    public static class NoesisHelper
    {
        /// <summary>
        /// Get norm between p1 and p2
        /// </summary>
        /// <param name="p1">first point</param>
        /// <param name="p2">second point</param>
        public static float Norm(Point p1, Point p2)
        {
            // This is the Euclidean distance. For example, (0,0) and (3,4) give 5.
            return Mathf.Sqrt( (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y) );
        }
    }

}
