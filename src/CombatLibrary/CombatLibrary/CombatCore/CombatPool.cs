/*
 * Generic object pool. Get reuses the oldest stored item or constructs a new one. Recycle stores
 * an item unless count items are already held or one with the same hash code is stored.
 */
using System.Collections.Generic;

namespace CombatLibrary.CombatLibrary.CombatCore
{
    public class CombatPool<T> where T : new()
    {
        List<T> allPool = new List<T>();
        public int count = 1000;
        HashSet<int> _map = new HashSet<int>();

        public T Get()
        {
            if (allPool.Count > 0)
            {
                // Items come out in the order they were recycled, and RemoveAt(0) shifts the
                // remaining list.
                var item = allPool[0];
                allPool.RemoveAt(0);
                // The hash key is released so the item can be recycled again later.
                var key = item.GetHashCode();
                _map.Remove(key);
                return item;
            }
            return new T();
        }

        public void Clear()
        {
            allPool.Clear();
            _map.Clear();
        }

        public void Recycle(T item)
        {
            if (item != null)
            {
                // Items are tracked by GetHashCode. Recycling the same object twice stores it
                // once, and a different object with an equal hash code is dropped too.
                var key = item.GetHashCode();
                // Once count items are stored, further recycled items are dropped.
                if (_map.Count >= count)
                {
                    return;
                }
                if (_map.Contains(key))
                {
                    return;
                }
                allPool.Add(item);
                _map.Add(key);
            }
        }
    }
}
