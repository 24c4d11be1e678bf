using Noesis;

namespace NoesisExtensions
{
    /// <summary>
    /// Helpers for resource dictionaries.
    /// </summary>
    public static class ResourceDictionaryExtensions
    {
        /// <summary>
        /// Sets the resource of the key, whether or not the dictionary holds it already.
        /// </summary>
        public static void AddOrUpdate(this ResourceDictionary dictionary, object key, object value)
        {
            dictionary[key] = value;
        }
    }
}
