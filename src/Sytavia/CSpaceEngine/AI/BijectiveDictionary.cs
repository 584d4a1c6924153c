using System.Collections.Generic;

namespace CSpaceEngine
{
    /// <summary>
    /// A one to one map that can be read from both sides.
    /// </summary>
    public class BijectiveDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> forward = new Dictionary<TKey, TValue>();
        private Dictionary<TValue, TKey> backward = new Dictionary<TValue, TKey>();

        /// <summary>
        /// Throws ArgumentException when the key or the value is in the map already.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (backward.ContainsKey(value))
                throw new System.ArgumentException("A value is already in the map.");
            forward.Add(key, value);
            backward.Add(value, key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return forward.TryGetValue(key, out value);
        }

        public bool TryGetKey(TValue value, out TKey key)
        {
            return backward.TryGetValue(value, out key);
        }

        public IEnumerable<TKey> Keys
        {
            get { return forward.Keys; }
        }

        public IEnumerable<TValue> Values
        {
            get { return forward.Values; }
        }
    }
}
