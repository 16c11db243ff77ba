/*
 * Keeps keys, values and Links in parallel arrays indexed by insertion position. The arrays share
 * one capacity, which starts at 8 and doubles when full. Each Link caches its entry's hash and the
 * next index in its bucket chain, and every chain is rebuilt from scratch after growth and after
 * each Remove. Because Remove shifts later entries down, an index seen through GetValueByIndex or
 * the cursor walk may change after a removal. A walk calls Begin, then Next before each read of
 * Key.
 */
using System;
using System.Collections.Generic;

namespace Utility
{
    /// <summary>
    /// Hash map that keeps its entries in insertion order: GetValueByIndex and the
    /// Begin/Next/Key cursor walk them in that order. Entries are chained per bucket through Link.
    /// </summary>
    public class Map<K, V>
    {
        private int[] _buckets = new int[8];
        private Link[] _links = new Link[8];
        private K[] _keys = new K[8];
        private V[] _values = new V[8];
        private int _count;
        private int _cursor;

        public int Count => _count;

        /// <summary>
        /// Meaningful only after Next has returned true.
        /// </summary>
        public K Key => _keys[_cursor];

        public V this[K key]
        {
            get
            {
                int i = Find(key);
                if (i < 0)
                {
                    throw new KeyNotFoundException(key.ToString());
                }

                return _values[i];
            }
            set
            {
                int i = Find(key);
                if (i < 0)
                {
                    // A missing key is appended, so it goes last in order.
                    Add(key, value);
                    return;
                }

                _values[i] = value;
            }
        }

        public void Add(K key, V value)
        {
            if (Find(key) >= 0)
            {
                throw new ArgumentException("An entry with the same key already exists: " + key);
            }

            // Example: the ninth Add sees count 8, grows every array to 16 and rechains all 8
            // entries, because bucket = hash % length changes with the length.
            if (_count == _keys.Length)
            {
                Array.Resize(ref _links, _count * 2);
                Array.Resize(ref _keys, _count * 2);
                Array.Resize(ref _values, _count * 2);
                _buckets = new int[_count * 2];
                Rehash();
            }

            _keys[_count] = key;
            _values[_count] = value;
            _links[_count].HashCode = Hash(key);
            Chain(_count);
            _count++;
        }

        public bool ContainsKey(K key)
        {
            return Find(key) >= 0;
        }

        public bool TryGetValue(K key, out V value)
        {
            int i = Find(key);
            value = i < 0 ? default : _values[i];
            return i >= 0;
        }

        public bool Remove(K key)
        {
            int i = Find(key);
            if (i < 0)
            {
                return false;
            }

            // Later entries move down one place to keep the order; the chains are rebuilt.
            _count--;
            // Example: with count 5, removing index 1 sets count to 4 and copies the 3 entries at
            // 2..4 down to 1..3; their Next indexes are now stale, which forces the full rechain.
            Array.Copy(_links, i + 1, _links, i, _count - i);
            Array.Copy(_keys, i + 1, _keys, i, _count - i);
            Array.Copy(_values, i + 1, _values, i, _count - i);
            _keys[_count] = default;
            _values[_count] = default;
            Array.Clear(_buckets, 0, _buckets.Length);
            Rehash();
            return true;
        }

        public V GetValueByIndex(int index)
        {
            return _values[index];
        }

        public void Begin()
        {
            _cursor = -1;
        }

        public bool Next()
        {
            return ++_cursor < _count;
        }

        private static int Hash(K key)
        {
            // Clearing the sign bit keeps hash % length non-negative.
            return EqualityComparer<K>.Default.GetHashCode(key) & int.MaxValue;
        }

        private int Find(K key)
        {
            int hash = Hash(key);
            for (int i = _buckets[hash % _buckets.Length] - 1; i >= 0; i = _links[i].Next)
            {
                if (_links[i].HashCode == hash && EqualityComparer<K>.Default.Equals(_keys[i], key))
                {
                    return i;
                }
            }

            return -1;
        }

        // Buckets hold an entry index plus one, 0 meaning empty; Link.Next is -1 at a chain's end.
        private void Chain(int i)
        {
            int bucket = _links[i].HashCode % _buckets.Length;
            // The new entry becomes the chain head, so within a chain later indexes come first.
            _links[i].Next = _buckets[bucket] - 1;
            _buckets[bucket] = i + 1;
        }

        private void Rehash()
        {
            for (int i = 0; i < _count; i++)
            {
                Chain(i);
            }
        }
    }
}
