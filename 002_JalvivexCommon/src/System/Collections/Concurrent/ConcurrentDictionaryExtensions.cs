namespace System.Collections.Concurrent
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// GetOrAdd that also tells whether this call stored the value; a caller that loses a race
        /// gets the stored value and added = false.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory, out bool added)
        {
            while (true)
            {
                if (dictionary.TryGetValue(key, out var value))
                {
                    added = false;
                    return value;
                }

                value = valueFactory(key);
                if (dictionary.TryAdd(key, value))
                {
                    added = true;
                    return value;
                }
            }
        }
    }
}
