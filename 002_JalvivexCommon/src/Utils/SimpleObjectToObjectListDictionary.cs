/*
 * Maps each key to a set of values: a value appears at most once per key, and a key is dropped as
 * soon as its last value is removed, so every stored key has at least one value. The class takes
 * no locks.
 */
using System.Linq;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
    public class SimpleObjectToObjectListDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, HashSet<TValue>> data = new Dictionary<TKey, HashSet<TValue>>();

        public bool Add(TKey key, TValue value)
        {
            bool keyNotExisted = !data.TryGetValue(key, out HashSet<TValue> valuesSet);

            if (keyNotExisted)
            {
                valuesSet = new HashSet<TValue>();
                data.Add(key, valuesSet);
            }

            valuesSet.Add(value);

            // True only when the key was new; adding to an existing key returns false whether or
            // not the value was already there.
            return keyNotExisted;
        }

        public bool Remove(TKey key, TValue value)
        {
            if (!data.TryGetValue(key, out HashSet<TValue> valuesSet))
                return false;

            bool removed = valuesSet.Remove(value);
            if (!removed)
                return false;

            bool keyIsEmpty = valuesSet.Count == 0;
            if (keyIsEmpty)
            {
                data.Remove(key);
            }

            // True only when this removal emptied and dropped the key; a missing key or value, or
            // a key with values left, returns false.
            return keyIsEmpty;
        }

        public virtual bool HasKey(TKey key)
        {
            return data.ContainsKey(key);
        }

        public virtual ISet<TKey> GetKeys()
        {
            return new HashSet<TKey>(data.Keys);
        }

        public virtual TValue[] GetValues(TKey key)
        {
            if (key == null)
            {
                return null;
            }

            bool found = data.TryGetValue(key, out HashSet<TValue> values);

            // Returns a copy, so later changes to the map do not alter the returned array.
            return found ? values.ToArray() : null;
        }

        public virtual ISet<TValue> GetMultipleValues(IEnumerable<TKey> keys)
        {
            var matchingKeys = keys.Where(key => key != null && data.ContainsKey(key)).ToList();

            // Returns null, not an empty set, when none of the given keys is present; otherwise
            // returns the union of the matching keys' values.
            return matchingKeys.Count == 0 ? null : new HashSet<TValue>(matchingKeys.SelectMany(key => data[key]));
        }

        public bool HasValue(TKey key, TValue value)
        {
            return data.TryGetValue(key, out HashSet<TValue> values) && values.Contains(value);
        }
    }
}
