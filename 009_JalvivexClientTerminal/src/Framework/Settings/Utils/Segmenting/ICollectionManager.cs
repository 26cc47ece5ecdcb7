using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting
{
    /// <summary>
    /// One collection made of item blocks in the order they were added, each inner item converted
    /// to an outer one.
    /// </summary>
    public interface ICollectionManager<TOuterItem, TInnerItem>
    {
        ObservableCollection<TOuterItem> Collection { get; }
        void AddItemBlock(IItemBlock<TInnerItem> itemBlock);
        void RemoveItemBlock(IItemBlock<TInnerItem> itemBlock);
    }
}
