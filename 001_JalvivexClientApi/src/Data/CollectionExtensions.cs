/*
 * Adds a ForEach extension that runs an action on each item of a sequence; a null sequence does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Data
{
    public static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null) return;
            foreach (var item in items)
                action(item);
        }
    }
}
