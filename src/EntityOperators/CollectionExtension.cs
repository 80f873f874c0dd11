/*
 * Holds two collection helpers: a lazy filter that drops null items, and a copy of a KeyedHashset
 * whose value sets are new HashSets rather than shared with the source.
 */
using System.Collections.Generic;
using System.Linq;

using EntityOperators.Map;

namespace EntityOperators
{
    public static class CollectionExtension
    {
        // the items that are not null
        public static IEnumerable<T> WhereInstanced<T>(this IEnumerable<T> items) where T : class
        {
            // Deferred: the filter runs on each enumeration, not when this is called.
            return items.Where((i) => i != null);
        }

        // a copy whose sets are copies too
        public static KeyedHashset<TKey, TValue> KeyValuePairClone<TKey, TValue>(this KeyedHashset<TKey, TValue> map)
        {
            var clone = new KeyedHashset<TKey, TValue>();
            // A new set for each key, so adding to or removing from the clone's sets leaves map
            // untouched; the keys and values themselves are not copied.
            foreach (var pair in map) { clone[pair.Key] = new HashSet<TValue>(pair.Value); }
            return clone;
        }
    }
}
