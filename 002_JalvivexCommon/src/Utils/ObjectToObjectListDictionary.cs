/*
 * Thread-safe map from a key to a set of values, built as copy-on-write. Each writer copies the
 * whole dictionary, including each value set, under DataWriteLock, edits the copy, then swaps the
 * reference. Readers take no lock and always see a complete snapshot. Sets in older snapshots are
 * never changed afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Common.Utils
{
    public class ObjectToObjectListDictionary<TKey, TValue>
    {
        protected readonly object DataWriteLock = new object();
        private IDictionary<TKey, HashSet<TValue>> data = new Dictionary<TKey, HashSet<TValue>>();

        /// <summary>
        /// Copies each HashSet as well, so edits never touch sets that readers may still be
        /// iterating.
        /// </summary>
        private IDictionary<TKey, HashSet<TValue>> CopyData()
        {
            IDictionary<TKey, HashSet<TValue>> copy = new Dictionary<TKey, HashSet<TValue>>();

            foreach (var pair in data)
            {
                copy[pair.Key] = new HashSet<TValue>(pair.Value);
            }

            return copy;
        }

        /// <summary>
        /// Returns true only when the key is new. Adding a value to an existing key returns false,
        /// even if the value itself was new.
        /// </summary>
        public bool Add(TKey key, TValue value)
        {
            bool added;

            lock (DataWriteLock)
            {
                IDictionary<TKey, HashSet<TValue>> newData = CopyData();

                added = !newData.ContainsKey(key);
                if (added)
                {
                    HashSet<TValue> set = new HashSet<TValue>() {value};
                    newData.Add(key, set);
                }
                else
                {
                    newData[key].Add(value);
                }

                data = newData;
            }

            return added;
        }

        /// <summary>
        /// Returns true only when this removal emptied the key's set and the key was dropped. If
        /// other values remain, it returns false. A missing key or value returns early with no copy
        /// made.
        /// </summary>
        public bool Remove(TKey key, TValue value)
        {
            bool removed;

            lock (DataWriteLock)
            {
                if (!data.ContainsKey(key))
                {
                    return false;
                }

                if (!data[key].Contains(value))
                {
                    return false;
                }

                IDictionary<TKey, HashSet<TValue>> newData = CopyData();

                newData[key].Remove(value);
                removed = newData[key].Count == 0;
                if (removed)
                {
                    newData.Remove(key);
                }

                data = newData;
            }

            return removed;
        }

        /// <summary>
        /// True when the key existed; the copy is made and swapped even when it did not.
        /// </summary>
        public bool Clear(TKey key)
        {
            bool removed;

            lock (DataWriteLock)
            {
                IDictionary<TKey, HashSet<TValue>> newData = CopyData();

                removed = newData.Remove(key);

                data = newData;
            }

            return removed;
        }

        public virtual bool HasKey(TKey key)
        {
            return data.ContainsKey(key);
        }

        public virtual ICollection<TKey> GetKeys() => new List<TKey>(data.Keys);

        /// <summary>
        /// Note: returns null if key is null or isn't found
        /// </summary>
        public virtual TValue[] GetValues(TKey key)
        {

            if (key == null)
            {
                return null;
            }

            if (!data.TryGetValue(key, out var set))
            {
                return null;
            }

            return set.ToArray();
        }

        /// <summary>
        /// Reads data once into localData so every lookup uses one snapshot. Null and missing keys
        /// are skipped. Values from all found keys are merged without duplicates. If no key is
        /// found, it returns null, not an empty set.
        /// </summary>
        public virtual ICollection<TValue> GetMultipleValues(IEnumerable<TKey> keys)
        {
            IDictionary<TKey, HashSet<TValue>> localData = data;

            IList<TKey> foundKeys = keys.Where(key => key != null && localData.ContainsKey(key)).ToList();

            if (foundKeys.Count == 0)
            {
                return null;
            }

            return new HashSet<TValue>(foundKeys.SelectMany(key => localData[key]));
        }
    }
}
