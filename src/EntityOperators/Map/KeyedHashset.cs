/*
 * Groups values under keys, creating each key's set on its first added value.
 */
using System.Collections.Generic;

namespace EntityOperators.Map
{
    // Each key to a set of values
    public class KeyedHashset<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            // A missing key gets an empty set stored before the add, so later adds reuse it.
            if (!TryGetValue(key, out var set)) { set = new HashSet<TValue>(); this[key] = set; }
            // A value already in this key's set is ignored, because HashSet keeps no duplicates.
            set.Add(value);
        }
    }
}
