using System.Collections.Generic;
using System.Linq;

namespace GALLANIX
{
    /// <summary>
    /// Sequences of single items.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A sequence holding just the item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// The sequence with the item added, unless it is already in it.
        /// </summary>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> source, T item)
        {
            return Enumerable.Union(source, item.Yield());
        }
    }
}
