/*
 * Subscribes to the notifier in the constructor and keeps in known a copy of the list's items,
 * refreshed after every event. The copy lets Reset report the items that were there before the
 * clear, since a Reset event carries none. Items are read from collection while events come from
 * notifier, so both are expected to describe the same list. Every callback is optional; a missing
 * one is skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils
{
    /// <summary>
    /// Turns a collection's change notifications into per-item add, remove and move callbacks.
    /// Optionally reports the items already present as added. On Reset every known item is reported
    /// removed and every current item added.
    /// </summary>
    public class DelegateCollectionSubscriptionHelper<T> : IDisposable
    {
        private readonly IList<T> collection;
        private readonly INotifyCollectionChanged notifier;
        private readonly ItemAdditionHandler<T> itemAdded;
        private readonly ItemRemovalHandler<T> itemRemoved;
        private readonly ItemMoveHandler<T> itemMoved;
        /// <summary>
        /// Items as they stood after the last handled event; read by the initial report and by the
        /// Reset branch.
        /// </summary>
        private readonly List<T> known;

        public DelegateCollectionSubscriptionHelper(IList<T> collection, INotifyCollectionChanged notifier,
            ItemAdditionHandler<T> itemAdded, ItemRemovalHandler<T> itemRemoved, ItemMoveHandler<T> itemMoved = null,
            bool processExistingItems = true)
        {
            this.collection = collection;
            this.notifier = notifier;
            this.itemAdded = itemAdded;
            this.itemRemoved = itemRemoved;
            this.itemMoved = itemMoved;
            // Copied before subscribing, so the first Reset reports exactly the items present at
            // construction.
            this.known = new List<T>(collection);
            notifier.CollectionChanged += this.OnCollectionChanged;
            if (processExistingItems)
                for (var i = 0; i < this.known.Count; i++)
                    itemAdded?.Invoke(this.known[i], i);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Move:
                    // Positions pair up item by item: two items moved from index 3 to 0 are
                    // reported as 3 to 0 and 4 to 1.
                    for (var i = 0; i < e.OldItems.Count; i++)
                        this.itemMoved?.Invoke((T)e.OldItems[i], e.OldStartingIndex + i, e.NewStartingIndex + i);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Runs backwards so each index matches a list in which the later items are
                    // still present.
                    for (var i = this.known.Count - 1; i >= 0; i--)
                        this.itemRemoved?.Invoke(this.known[i], i);
                    for (var i = 0; i < this.collection.Count; i++)
                        this.itemAdded?.Invoke(this.collection[i], i);
                    break;
                default:
                    // Add, Remove and Replace land here; Replace is reported as removal of the old
                    // items followed by addition of the new ones at the same start index.
                    if (e.OldItems != null)
                        for (var i = e.OldItems.Count - 1; i >= 0; i--)
                            this.itemRemoved?.Invoke((T)e.OldItems[i], e.OldStartingIndex + i);
                    if (e.NewItems != null)
                        for (var i = 0; i < e.NewItems.Count; i++)
                            this.itemAdded?.Invoke((T)e.NewItems[i], e.NewStartingIndex + i);
                    break;
            }
            // Refreshed after every action, Move included, so the next Reset removes the right
            // items.
            this.known.Clear();
            this.known.AddRange(this.collection);
        }

        public void Dispose()
        {
            this.notifier.CollectionChanged -= this.OnCollectionChanged;
        }
    }
}
