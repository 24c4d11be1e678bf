/*
 * Wraps a single value of type T in a settable property named value.
 */
namespace SqliteExtensions.Utilities
{
    public class PrimitiveQueryable<T>
    {
        public T value { get; set; }
    }
}
