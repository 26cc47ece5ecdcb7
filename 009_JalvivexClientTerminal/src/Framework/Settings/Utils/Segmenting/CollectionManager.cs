/*
 * Builds one ObservableCollection out of several blocks: each block's converted items form a
 * contiguous run, and the runs follow the order the blocks were added. counts holds the length of
 * each run, and a block's start in Collection is the sum of the counts before it, recomputed on
 * every use. Add and Remove events are patched in place at that offset; every other action
 * rebuilds the block's run from its current items. Events are matched to blocks by the identity of
 * their ItemCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting
{
    /// <summary>
    /// Keeps Collection equal to the converted items of its blocks, block after block, following
    /// every change of a block's ItemCollection. Dispose detaches from the blocks.
    /// </summary>
    public class CollectionManager<TOuterItem, TInnerItem> : ICollectionManager<TOuterItem, TInnerItem>, IDisposable
    {
        private readonly Func<TInnerItem, TOuterItem> convert;
        private readonly List<IItemBlock<TInnerItem>> blocks = new List<IItemBlock<TInnerItem>>();
        /// <summary>
        /// counts[i] is the number of items block i has in Collection; it must change with every
        /// insert or removal, or the offsets of later blocks shift.
        /// </summary>
        private readonly List<int> counts = new List<int>();

        public CollectionManager(Func<TInnerItem, TOuterItem> convert) : this(convert, new ObservableCollection<TOuterItem>())
        {
        }

        public CollectionManager(Func<TInnerItem, TOuterItem> convert, ObservableCollection<TOuterItem> collection)
        {
            this.convert = convert;
            Collection = collection;
        }

        public ObservableCollection<TOuterItem> Collection { get; }

        public void AddItemBlock(IItemBlock<TInnerItem> itemBlock)
        {
            blocks.Add(itemBlock);
            counts.Add(0);
            // The new count starts at 0, so Refill removes nothing and inserts all the block's
            // items after every earlier block.
            Refill(blocks.Count - 1);
            itemBlock.ItemCollection.CollectionChanged += OnBlockCollectionChanged;
        }

        public void RemoveItemBlock(IItemBlock<TInnerItem> itemBlock)
        {
            int i = blocks.IndexOf(itemBlock);
            if (i < 0)
                return;
            itemBlock.ItemCollection.CollectionChanged -= OnBlockCollectionChanged;
            // counts[i] gives the length of the run, so it is read before the entry is dropped.
            RemoveRange(Offset(i), counts[i]);
            blocks.RemoveAt(i);
            counts.RemoveAt(i);
        }

        /// <summary>
        /// Example: counts 2, 3 and 4 give block 2 the offset 2 + 3 = 5.
        /// </summary>
        private int Offset(int blockIndex) => counts.Take(blockIndex).Sum();

        private void RemoveRange(int offset, int count)
        {
            // Removing count times at the same index deletes a contiguous run, because each
            // removal pulls the next item down to that index.
            for (int k = 0; k < count; k++)
                Collection.RemoveAt(offset);
        }

        /// <summary>Replaces the block's part of Collection with its current items.</summary>
        private void Refill(int i)
        {
            int offset = Offset(i);
            RemoveRange(offset, counts[i]);
            var items = blocks[i].ItemCollection;
            for (int k = 0; k < items.Count; k++)
                Collection.Insert(offset + k, convert(items[k]));
            counts[i] = items.Count;
        }

        private void OnBlockCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event names no block, so it is found by the sender's reference; an event from a
            // list no longer tracked is ignored.
            int i = blocks.FindIndex(b => ReferenceEquals(b.ItemCollection, sender));
            if (i < 0)
                return;
            int offset = Offset(i);
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int k = 0; k < e.NewItems.Count; k++)
                        Collection.Insert(offset + e.NewStartingIndex + k, convert((TInnerItem)e.NewItems[k]));
                    counts[i] += e.NewItems.Count;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveRange(offset + e.OldStartingIndex, e.OldItems.Count);
                    counts[i] -= e.OldItems.Count;
                    break;
                default:
                    // Replace, Move and Reset are not patched; the block's whole run is replaced
                    // with fresh conversions.
                    Refill(i);
                    break;
            }
        }

        public void Dispose()
        {
            // Unlike RemoveItemBlock, this leaves the converted items in Collection.
            foreach (var block in blocks)
                block.ItemCollection.CollectionChanged -= OnBlockCollectionChanged;
            blocks.Clear();
            counts.Clear();
        }
    }
}
