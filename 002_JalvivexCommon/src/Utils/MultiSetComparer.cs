/*
 * Equality comparer that treats sequences as multisets: the same elements with the same counts,
 * order ignored. For example {a,b,a} equals {b,a,a} but not {a,b}. Null sequences equal only each
 * other. Two ICollection inputs take a shortcut on Count; otherwise both sequences are counted
 * element by element.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Common.Utils
{
    public class MultiSetComparer<T> : IEqualityComparer<IEnumerable<T>>
    {
        public bool Equals(IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null)
            {
                return second == null;
            }

            if (second == null)
            {
                return false;
            }

            if (ReferenceEquals(first, second))
            {
                return true;
            }

            var firstCollection = first as ICollection<T>;
            var secondCollection = second as ICollection<T>;
            // The Count shortcut is possible only when both inputs are ICollection; other
            // sequences go straight to full counting.
            if (firstCollection != null && secondCollection != null)
            {
                if (firstCollection.Count != secondCollection.Count)
                {
                    return false;
                }

                if (firstCollection.Count == 0)
                {
                    return true;
                }
            }

            return !HaveMismatchedElement(first, second);
        }

        /// <summary>
        /// Counts each side, then compares null counts, distinct-key counts and per-key counts. The
        /// null-count variables are reused as scratch holders for each key's counts. TryGetValue
        /// leaves 0 for a key missing on the second side, so a missing key shows up as a mismatch.
        /// </summary>
        private static bool HaveMismatchedElement(IEnumerable<T> first, IEnumerable<T> second)
        {
            int firstNullCount;
            int secondNullCount;

            var firstElementCounts = GetElementCounts(first, out firstNullCount);
            var secondElementCounts = GetElementCounts(second, out secondNullCount);

            if (firstNullCount != secondNullCount || firstElementCounts.Count != secondElementCounts.Count)
            {
                return true;
            }

            foreach (var kvp in firstElementCounts)
            {
                firstNullCount = kvp.Value;
                secondElementCounts.TryGetValue(kvp.Key, out secondNullCount);

                if (firstNullCount != secondNullCount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Nulls are counted apart because Dictionary rejects null keys. Each other element's count
        /// is incremented, starting from the 0 that TryGetValue leaves for new keys.
        /// </summary>
        private static Dictionary<T, int> GetElementCounts(IEnumerable<T> enumerable, out int nullCount)
        {
            var dictionary = new Dictionary<T, int>();
            nullCount = 0;

            foreach (T element in enumerable)
            {
                if (element == null)
                {
                    nullCount++;
                }
                else
                {
                    int num;
                    dictionary.TryGetValue(element, out num);
                    num++;
                    dictionary[element] = num;
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Sorting first makes equal multisets produce the same hash, whatever their order.
        /// </summary>
        public int GetHashCode(IEnumerable<T> enumerable)
        {
            // Make sure that the ordering doesn't affect this result.
            //
            // This algorithm gives reasonable distribution and iterates the enumerable only once.
            return enumerable.OrderBy(x => x).Aggregate(17, (current, val) => (current * 23) + (val == null ? 0 : val.GetHashCode()));
        }
    }
}
