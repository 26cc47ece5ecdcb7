using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Common.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Materializing/selecting a list improves performances
        /// Do not use "Select" and "ToArray" separately if you can perform both at once
        /// </summary>
        /// https://stackoverflow.com/questions/38641150/does-select-throw-away-information-about-the-storage-type-of-a-linq-query
        public static List<T2> ConvertAll<T1, T2>(this IList<T1> list, Func<T1, T2> converter)
        {
            // List<T>.ConvertAll fills a list of the right size directly, without the LINQ
            // iterator.
            if (list is List<T1> specificList)
            {
                return specificList.ConvertAll(l => converter(l));
            }

            // Capacity is set from Count ahead of time, so AddRange doesn't have to regrow the
            // list.
            var materializedList = new List<T2>(list.Count);
            materializedList.AddRange(list.Select(converter));
            return materializedList;
        }

        /// <summary>
        /// Searches a list sorted by comparer, as List&lt;T&gt;.BinarySearch does: the index of the item,
        /// or the bitwise complement of the index it would be inserted at.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            int low = 0, high = list.Count - 1;
            while (low <= high)
            {
                var middle = low + ((high - low) >> 1);
                var order = comparer.Compare(list[middle], item);
                if (order == 0)
                {
                    return middle;
                }
                if (order < 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }
            return ~low;
        }

        /// <summary>
        /// Returns this sequence as a List&lt;T&gt;, reusing the instance when it already is one.
        /// </summary>
        /// <typeparam name="TSource"> Type of the items. </typeparam>
        /// <param name="source"> The sequence to return as a list. </param>
        /// <exception cref="ArgumentNullException"> If the argument <paramref name="source"/> is null </exception>
        /// <returns>
        /// The same instance if it is a List&lt;T&gt;, otherwise a new list holding its items.
        /// </returns>
        public static List<TSource> AsList<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The same instance is returned when the source is already a List, so changes to the
            // result also change the caller's list. Any other source is copied.
            return source as List<TSource> ?? new List<TSource>(source);
        }

        /// <summary>
        /// Splits the current collection to a specific number of chunks
        /// </summary>
        /// <typeparam name="T">Type of the current collection</typeparam>
        /// <param name="source">Source collection</param>
        /// <param name="chunkSize">Maximum number of items in each chunk</param>
        /// <returns>A collection of collections, each inner collection is a chunk</returns>
        public static IEnumerable<IEnumerable<T>> SplitToChunks<T>(this IEnumerable<T> source, int chunkSize)
        {
            // A size of zero or less could never finish a chunk. The check only runs once
            // enumeration starts, because iterator methods are deferred.
            if (chunkSize < 1)
            {
                throw new ArgumentOutOfRangeException("chunkSize");
            }

            // One enumerator is shared by every chunk, and each outer MoveNext also moves past the
            // first item of the next chunk. The source is enumerated only once, even for sequences
            // that can't be replayed.
            using (IEnumerator<T> enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // The yielded chunk starts on the item that MoveNext just reached.
                    yield return GetChunk(enumerator, chunkSize);
                }
            }
        }

        /// <summary>
        /// Lazy and tied to the shared enumerator, so each chunk must be fully read before the next
        /// MoveNext in SplitToChunks. If a chunk is skipped or half read, the outer loop carries on
        /// from where the enumerator stopped, and later chunks get misaligned.
        /// </summary>
        private static IEnumerable<T> GetChunk<T>(IEnumerator<T> source, int chunkSize)
        {
            // Important note:
            // I saw a lot of examples that feature IEnumerator.Current after creating a chunk with "do .. while loop" but they were wrong:
            // use IEnumerator.Current before IEnumerator.MoveNext, because IEnumerator.MoveNext() must be called before .Current
            yield return source.Current;

            // Starts at 1 because the item already yielded above fills the first slot of the
            // chunk. With chunkSize 3 and items a,b,c,d,e the chunks are [a,b,c] and [d,e].
            for (int i = 1; i < chunkSize; i++)
            {
                // When the source runs out partway through, the chunk ends short and the outer
                // MoveNext returns false, so the last chunk may have fewer items than chunkSize.
                if (source.MoveNext() == false)
                {
                    yield break;
                }

                yield return source.Current;
            }
        }

        /// <summary>
        ///     Perform a left join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getLeftKeyValue">The property of the left item containing the key value to join.</param>
        /// <param name="getRightKeyValue">The property of the right item containing the key value to join.</param>
        /// <returns>An enumeration of <typeparamref name="TItemLeft" /></returns>
        public static IEnumerable<TItemLeft> LeftJoin<TItemLeft, TItemRight>(this IEnumerable<TItemLeft> leftCollection,
            IEnumerable<TItemRight> rightCollection, Func<TItemLeft, object> getLeftKeyValue,
            Func<TItemRight, object> getRightKeyValue)
        {
            // Each right item whose key matches repeats its left item, so one left item with 3
            // matches appears 3 times. A left item with no match still appears once, through
            // DefaultIfEmpty. Keys are compared as object with default equality, so boxed value
            // keys match by value, but an int 1 and a long 1 don't match.
            return leftCollection.GroupJoin(rightCollection, leftItem => getLeftKeyValue(leftItem),
                rightItem => getRightKeyValue(rightItem), (leftItem, joined) => new { leftItem, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(), (a, rightItem) => a.leftItem);
        }

        /// <summary>
        ///     Perform a left join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getLeftKeyValue">The property of the left item containing the key value to join.</param>
        /// <param name="getRightKeyValue">The property of the right item containing the key value to join.</param>
        /// <returns>An enumeration of pairs of <typeparamref name="TItemLeft" /> and <typeparamref name="TItemRight" /></returns>
        public static IEnumerable<Tuple<TItemLeft, TItemRight>> LeftJoinTuples<TItemLeft, TItemRight>(
            this IEnumerable<TItemLeft> leftCollection,
            IEnumerable<TItemRight> rightCollection,
            Func<TItemLeft, object> getLeftKeyValue,
            Func<TItemRight, object> getRightKeyValue)
        {
            // When a left item has no match, the second item of the tuple is default(TItemRight),
            // which is null for reference types.
            return leftCollection.GroupJoin(rightCollection, leftItem => getLeftKeyValue(leftItem),
                rightItem => getRightKeyValue(rightItem), (leftItem, joined) => new { leftItem, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(),
                    (a, rightItem) => new Tuple<TItemLeft, TItemRight>(a.leftItem, rightItem));
        }


        /// <summary>
        ///     Perform a left join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getLeftKeyValue">The property of the left item containing the key value to join.</param>
        /// <returns>An enumeration of <typeparamref name="TItemLeft" /></returns>
        public static IEnumerable<TItemLeft> LeftJoin<TItemLeft, TItemRight>(this IEnumerable<TItemLeft> leftCollection,
            IEnumerable<TItemRight> rightCollection, Func<TItemLeft, object> getLeftKeyValue)
        {
            // The right items are used as keys themselves, so they must equal the object returned
            // by getLeftKeyValue for a match.
            return leftCollection.GroupJoin(rightCollection, leftItem => getLeftKeyValue(leftItem),
                rightItem => rightItem, (leftItem, joined) => new { leftItem, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(), (a, rightItem) => a.leftItem);
        }

        /// <summary>
        ///     Perform a left join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getRightKeyValue">The property of the right item containing the key value to join.</param>
        /// <returns>An enumeration of <typeparamref name="TItemLeft" /></returns>
        public static IEnumerable<TItemLeft> LeftJoin<TItemLeft, TItemRight>(this IEnumerable<TItemLeft> leftCollection,
            IEnumerable<TItemRight> rightCollection, Func<TItemRight, object> getRightKeyValue)
        {
            // The left items are used as keys themselves, so a match needs a right key equal to
            // the whole left item.
            return leftCollection.GroupJoin(rightCollection, leftItem => leftItem,
                rightItem => getRightKeyValue(rightItem), (leftItem, joined) => new { leftItem, joined })
                .SelectMany(a => a.joined.DefaultIfEmpty(), (a, rightItem) => a.leftItem);
        }

        /// <summary>
        ///     Perform a left outer join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />,
        ///     keeping only the left items without a match
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getLeftKeyValue">The property of the left item containing the key value to join.</param>
        /// <param name="getRightKeyValue">The property of the right item containing the key value to join.</param>
        /// <returns>An enumeration of <typeparamref name="TItemLeft" /></returns>
        public static IEnumerable<TItemLeft> LeftOuterJoin<TItemLeft, TItemRight>(
            this IEnumerable<TItemLeft> leftCollection, IEnumerable<TItemRight> rightCollection,
            Func<TItemLeft, object> getLeftKeyValue, Func<TItemRight, object> getRightKeyValue)
        {
            // Keeps a left item only when it got no right partner, seen as an empty group of
            // joined right items. A real right item that equals default(TItemRight), such as 0 for
            // an int, still counts as a match.
            return leftCollection.GroupJoin(rightCollection, leftItem => getLeftKeyValue(leftItem),
                    rightItem => getRightKeyValue(rightItem), (leftItem, joined) => new { leftItem, joined })
                .Where(a => !a.joined.Any()).Select(a => a.leftItem);
        }

        /// <summary>
        ///     Perform a left outer join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />,
        ///     keeping only the left items without a match
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getLeftKeyValue">The property of the left item containing the key value to join.</param>
        /// <returns>An enumeration of <typeparamref name="TItemLeft" /></returns>
        public static IEnumerable<TItemLeft> LeftOuterJoin<TItemLeft, TItemRight>(
            this IEnumerable<TItemLeft> leftCollection, IEnumerable<TItemRight> rightCollection,
            Func<TItemLeft, object> getLeftKeyValue)
        {
            // The right items are keys themselves; a left item is kept when its group is empty.
            return leftCollection.GroupJoin(rightCollection, leftItem => getLeftKeyValue(leftItem),
                    rightItem => rightItem, (leftItem, joined) => new { leftItem, joined })
                .Where(a => !a.joined.Any()).Select(a => a.leftItem);
        }

        /// <summary>
        ///     Perform a left outer join between <paramref name="leftCollection" /> and <paramref name="rightCollection" />,
        ///     keeping only the left items without a match
        /// </summary>
        /// <typeparam name="TItemLeft">The type of the item of the left collection.</typeparam>
        /// <typeparam name="TItemRight">The type of the item of the right collection.</typeparam>
        /// <param name="leftCollection">The left collection.</param>
        /// <param name="rightCollection">The right collection.</param>
        /// <param name="getRightKeyValue">The property of the right item containing the key value to join.</param>
        /// <returns>An enumeration of <typeparamref name="TItemLeft" /></returns>
        public static IEnumerable<TItemLeft> LeftOuterJoin<TItemLeft, TItemRight>(
            this IEnumerable<TItemLeft> leftCollection, IEnumerable<TItemRight> rightCollection,
            Func<TItemRight, object> getRightKeyValue)
        {
            // The left items are keys themselves, and unmatched left items come through once each.
            return leftCollection.GroupJoin(rightCollection, leftItem => leftItem,
                    rightItem => getRightKeyValue(rightItem), (leftItem, joined) => new { leftItem, joined })
                .Where(a => !a.joined.Any()).Select(a => a.leftItem);
        }
        /// <summary>
        ///     Simpler string.Join which supports null collection and null string items.
        ///     If null collection is provided then empty string is returned.
        ///     Null string items are included as empty strings
        /// </summary>        
        public static string SafeJoin<T>(this IEnumerable<T> source, string separator = ", ")
        {
            // A null source gives an empty string. Null items are written as empty text between
            // separators, so [a, null, b] gives "a, , b".
            return string.Join(separator, source ?? Enumerable.Empty<T>());
        }

        /// <summary>
        ///     Simpler string.Join which surrounds each item and supports null collection and null string items.
        ///     If null collection is provided then empty string is returned.
        ///     Null string items are included as empty strings
        /// </summary>        
        public static string SafeSurroundAndJoin<T>(this IEnumerable<T> source, string separator = ", ", string left = "[", string right = "]")
        {
            // The null-conditional operator passes null on to SafeJoin, which turns it into an
            // empty string. A null item becomes just "[]", because the concatenation writes null
            // as empty text.
            return (source?.Select(value => left + value + right)).SafeJoin(separator);
        }
    }
}
