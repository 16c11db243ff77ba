using System.Collections.Generic;

namespace Bramevan.Core
{
    /// <summary>
    /// Several values per key; keys are enumerated in ascending order.
    /// </summary>
    public class MultiMap<K, V> : SortedDictionary<K, List<V>>
    {
        public void Add(K key, V value)
        {
            if (!TryGetValue(key, out List<V> list))
            {
                list = new List<V>();
                Add(key, list);
            }

            list.Add(value);
        }
    }
}
