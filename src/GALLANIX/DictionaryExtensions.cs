using System;
using System.Collections.Generic;

namespace GALLANIX
{
    /// <summary>
    /// Helpers for dictionaries used as settings stores and caches.
    /// </summary>
    public static class DictionaryExtensions
    {
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// The cached value of the key, or the value create makes, which is then cached.
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = create();
                dictionary[key] = value;
            }
            return value;
        }
    }
}
