using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A missing key yields default(TValue) when getDefault is null. getDefault runs only on a
        /// miss.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> getDefault = null)
        {
            return dictionary.TryGetValue(key, out TValue value) || getDefault == null ? value : getDefault();
        }

        /// <summary>
        /// Returns value if present, otherwise adds new value and returns it
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> onAdd)
        {
            if (dictionary.TryGetValue(key, out TValue value))
                return value;
            // onAdd runs only for a missing key. If it throws, nothing is added.
            TValue payload = onAdd();
            dictionary.Add(key, payload);
            return payload;
        }

        /// <summary>
        /// Adds key to dictionary if key is absent. Returns true if key was added and false if key was already present.
        /// </summary>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> onAdd)
        {
            if (dictionary.ContainsKey(key))
                return false;
            TValue payload = onAdd();
            dictionary.Add(key, payload);
            return true;
        }

        /// <summary>
        /// Assigns through the indexer. onUpdate receives the current value, and its result
        /// replaces it.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> onAdd, Func<TValue, TValue> onUpdate)
        {
            if (dict.TryGetValue(key, out TValue val))
                dict[key] = onUpdate(val);
            else 
                dict[key] = onAdd();
        }
    }
}
