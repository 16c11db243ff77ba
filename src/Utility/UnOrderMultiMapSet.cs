/*
 * Maps each key to a HashSet; Add creates a key's set on first use, and a duplicate value is kept
 * only once.
 */
using System.Collections.Generic;

namespace Utility
{
    /// <summary>
    /// A set of values per key.
    /// </summary>
    public class UnOrderMultiMapSet<K, V> : Dictionary<K, HashSet<V>>
    {
        public void Add(K key, V value)
        {
            if (!TryGetValue(key, out HashSet<V> set))
            {
                set = new HashSet<V>();
                Add(key, set);
            }

            set.Add(value);
        }
    }
}
