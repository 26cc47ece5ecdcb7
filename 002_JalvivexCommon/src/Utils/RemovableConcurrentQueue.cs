/*
 * A first-in first-out queue under a single lock that ignores duplicate items and lets any queued
 * item be removed from the middle. A HashSet mirrors the List so that membership checks are
 * hashed. Every method changes both collections under the lock, so they always hold the same
 * items.
 */
using System.Collections.Generic;

namespace Jalvivex.Common.Utils
{
    public class RemovableConcurrentQueue<T>
    {
        public void Enqueue(T item)
        {
            lock (locker)
            {
                // Adding an item that is already queued does nothing, so each item appears at most
                // once.
                bool added = items.Add(item);
                if (!added)
                    return;

                queue.Add(item);
            }
        }

        public bool TryDequeue(out T result)
        {
            lock (locker)
            {
                if (queue.Count == 0)
                {
                    result = default(T);
                    return false;
                }

                result = queue[0];
                // RemoveAt(0) shifts the remaining items, so the cost grows with the queue length.
                queue.RemoveAt(0);
                items.Remove(result);
                return true;
            }
        }

        public bool TryRemove(T item)
        {
            lock (locker)
            {
                bool removed = items.Remove(item);
                if (!removed)
                    return false;

                queue.Remove(item);
                return true;
            }
        }

        public bool Contains(T item)
        {
            lock (locker)
                return items.Contains(item);
        }

        private readonly HashSet<T> items = new HashSet<T>();
        private readonly List<T> queue = new List<T>();

        private readonly object locker = new object();
    }
}
