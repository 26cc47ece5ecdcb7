using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting
{
    /// <summary>
    /// A segmented collection: Collection holds the items of the added blocks, block after block in the order they
    /// were added, each item converted, and follows every change of the blocks.
    /// </summary>
    public interface ICollectionManager<TOuterItem, TInnerItem>
    {
        ObservableCollection<TOuterItem> Collection { get; }

        void AddItemBlock(IItemBlock<TInnerItem> itemBlock);
    }

    public class CollectionManager<TOuterItem, TInnerItem> : ICollectionManager<TOuterItem, TInnerItem>, IDisposable
    {
        private readonly Func<TInnerItem, TOuterItem> converter;
        private readonly ObservableCollection<TOuterItem> collection;
        private readonly List<IItemBlock<TInnerItem>> itemBlocks = new List<IItemBlock<TInnerItem>>();

        public CollectionManager(Func<TInnerItem, TOuterItem> converter)
            : this(converter, new ObservableCollection<TOuterItem>())
        {
        }

        public CollectionManager(Func<TInnerItem, TOuterItem> converter, ObservableCollection<TOuterItem> collection)
        {
            this.converter = converter;
            this.collection = collection;
        }

        public ObservableCollection<TOuterItem> Collection => collection;

        public void AddItemBlock(IItemBlock<TInnerItem> itemBlock)
        {
            itemBlocks.Add(itemBlock);
            foreach (var item in itemBlock.ItemCollection)
                collection.Add(converter(item));
            itemBlock.ItemCollection.CollectionChanged += OnItemCollectionChanged;
        }

        private int GetOffset(object itemCollection)
        {
            int offset = 0;
            foreach (var itemBlock in itemBlocks)
            {
                if (ReferenceEquals(itemBlock.ItemCollection, itemCollection))
                    break;
                offset += itemBlock.ItemCollection.Count;
            }

            return offset;
        }

        private void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int offset = GetOffset(sender);
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        collection.Insert(offset + e.NewStartingIndex + i, converter((TInnerItem)e.NewItems[i]));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                        collection.RemoveAt(offset + e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        collection[offset + e.NewStartingIndex + i] = converter((TInnerItem)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Move:
                    collection.Move(offset + e.OldStartingIndex, offset + e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    collection.Clear();
                    foreach (var itemBlock in itemBlocks)
                        foreach (var item in itemBlock.ItemCollection)
                            collection.Add(converter(item));
                    break;
            }
        }

        public void Dispose()
        {
            foreach (var itemBlock in itemBlocks)
                itemBlock.ItemCollection.CollectionChanged -= OnItemCollectionChanged;
        }
    }
}
