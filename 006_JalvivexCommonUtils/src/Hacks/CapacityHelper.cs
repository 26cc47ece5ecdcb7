/*
 * Builds HashSet and ObservableCollection instances presized to a chosen capacity by giving their
 * constructors a wrapper that reports that capacity as Count while enumerating the real items.
 * Capacities come from GetRoundedCapacity, and CloneHack combines it with GuaranteedTickerCount
 * and Delta1000.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Jalvivex.Common.Utils.Hacks
{
    public static class CapacityHelper
    {
        public const int Delta10 = 10;
        public const int Delta100 = 100;
        public const int Delta1000 = 1000;

        public const int GuaranteedTickerCount = 50_000;

        /// <summary>
        /// Rounds up to the next multiple of delta and keeps exact multiples. Count 1234 with delta
        /// 1000 gives 1*1000+1000 = 2000, count 1000 gives 1000, and count 0 gives 1000 because
        /// -1/1000 truncates to 0.
        /// </summary>
        public static int GetRoundedCapacity(int count, int delta) => (((count - 1) / delta) * delta) + delta;

        /// <summary>
        /// The floor is applied before rounding, so count 1234 with floor 50000 and delta 1000
        /// yields 50000.
        /// </summary>
        public static int GetRoundedCapacity(int count, int guaranteedCount, int delta) => GetRoundedCapacity(Math.Max(count, guaranteedCount), delta);

        public static HashSet<T> CreateHashSetHack<T>(IEnumerable<T> collection, int capacity) =>
            new HashSet<T>(new HackCountList<T>(collection, capacity));

        public static HashSet<T> CreateHashSetHack<T>(int capacity) =>
            CreateHashSetHack(new T[0], capacity);

        /// <summary>
        /// A copy of the set, presized like the first load so that merging into it rarely grows it.
        /// </summary>
        public static HashSet<T> CloneHack<T>(this HashSet<T> set) =>
            CreateHashSetHack(set, GetRoundedCapacity(set.Count, GuaranteedTickerCount, Delta1000));

        public static ObservableCollection<T> CreateObservableCollectionHack<T>(IEnumerable<T> collection, int capacity) =>
            new ObservableCollection<T>(new HackCountList<T>(collection, capacity));

        public static ObservableCollection<T> CreateObservableCollectionHack<T>(int capacity) =>
            CreateObservableCollectionHack(new T[0], capacity);
    }

    /// <summary>
    /// Reports overriddenCount as Count while enumerating the wrapped collection. The base list
    /// itself stays empty.
    /// </summary>
    class HackCountList<T> : List<T>, ICollection<T>, IEnumerable<T>, IEnumerable, ICollection
    {
        private readonly IEnumerable<T> collection;
        private readonly int overriddenCount;

        public HackCountList(IEnumerable<T> collection, int overriddenCount)
        {
            this.collection = collection;
            this.overriddenCount = overriddenCount;
        }

        public new IEnumerator<T> GetEnumerator() => collection.GetEnumerator();
        /// <summary>
        /// The new members hide List&lt;T&gt;'s only for callers typed as HackCountList. Because
        /// the class declaration lists the interfaces again, these explicit implementations replace
        /// List&lt;T&gt;'s for callers that go through those interfaces, which is how constructors
        /// reading Count see them.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public new int Count => overriddenCount;
        int ICollection<T>.Count => Count;
        int ICollection.Count => Count;
    }
}
