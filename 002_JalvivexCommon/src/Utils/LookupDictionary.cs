/*
 * A mutable multi-valued map that implements ILookup. Each key maps to a HashSet, so an element
 * repeated under one key is stored once. Add and the copying constructor both go through
 * AddElement, which creates the set when a key is first used. Enumeration wraps each key's live
 * set in a LookupDictionaryGrouping.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Common.Utils
{
    public class LookupDictionary<TKey, TElement> : ILookup<TKey, TElement>
    {
        /// <summary>
        /// GetValues returns these sets themselves, so a caller that empties one leaves a key with
        /// no elements.
        /// </summary>
        private readonly Dictionary<TKey, HashSet<TElement>> dicLookup = new Dictionary<TKey, HashSet<TElement>>();

        public LookupDictionary()
        {
        }

        public LookupDictionary(ILookup<TKey, TElement> lookup)
        {
            foreach (var grouping in lookup)
            {
                foreach (var element in grouping)
                {
                    AddElement(grouping.Key, element);
                }
            }
        }

        public IEnumerable<TElement> AllElements
        {
            // Flattens every set; an element stored under two keys is yielded twice.
            get { return dicLookup.Keys.Select(key => dicLookup[key]).SelectMany(list => list); }
        }

        #region ILookup<TKey,TElement> Members

        public int Count
        {
            // Counts all elements across keys by enumerating them, not the number of keys: A {1,2}
            // and B {2} give 3.
            get { return AllElements.Count(); }
        }

        public ICollection<TKey> Keys
        {
            get { return dicLookup.Keys; }
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException rather than yielding an empty sequence.
        /// </summary>
        public IEnumerable<TElement> this[TKey key]
        {
            get { return GetValues(key); }
        }

        public ICollection<TElement> GetValues(TKey key)
        {
            HashSet<TElement> values;
            if (dicLookup.TryGetValue(key, out values))
                return values;
            throw new KeyNotFoundException();
        }

        public bool Contains(TKey key)
        {
            return dicLookup.ContainsKey(key);
        }

        public void Add(TKey key, TElement element)
        {
            AddElement(key, element);
        }


        public void RemoveKey(TKey key)
        {
            // Removing a key that is not present does nothing.
            dicLookup.Remove(key);
        }

        #endregion

        #region IEnumerable<IGrouping<TKey,TElement>> Members

        public IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
        {
            return GetGroupings().GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetGroupings().GetEnumerator();
        }

        #endregion

        private void AddElement(TKey key, TElement element)
        {
            HashSet<TElement> set;
            if (!dicLookup.TryGetValue(key, out set))
            {
                set = new HashSet<TElement>();
                dicLookup.Add(key, set);
            }

            set.Add(element);
        }

        private IEnumerable<IGrouping<TKey, TElement>> GetGroupings()
        {
            // Groupings are built anew on each enumeration and reference the live sets, so they
            // see later changes to those keys.
            return dicLookup.Keys.Select(key => new LookupDictionaryGrouping<TKey, TElement>
            {
                Key = key,
                Elements = dicLookup[key]
            });
        }
    }

    /// <summary>
    /// Enumerates whatever Elements holds, so Elements must be set before enumerating.
    /// </summary>
    public class LookupDictionaryGrouping<TKey, TElement> : IGrouping<TKey, TElement>
    {
        public TKey Key { get; set; }
        public IEnumerable<TElement> Elements { get; set; }

        public IEnumerator<TElement> GetEnumerator()
        {
            return Elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Elements.GetEnumerator();
        }
    }
}
