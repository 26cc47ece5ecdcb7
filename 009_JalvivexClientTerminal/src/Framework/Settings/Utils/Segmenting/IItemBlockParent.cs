using System;
using System.Linq;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting {
    /// <summary>
    /// A segmented collection is comprised of two ItemBlocks: inner and outer. This interface is implemented by instances of the outer block.
    /// </summary>
    /// <typeparam name="TOuterItem">Type of the items in the outer block.</typeparam>
    /// <typeparam name="TInnerItem">Type of the items in the inner block.</typeparam>
    public interface IItemBlockParent<in TOuterItem, TInnerItem> {

        /// <summary>
        /// Determines if the an outerItem from the outer block can be considered to be above an inner ItemBlock item.
        /// </summary>
        /// <returns>True if this outerItem can be considered to be before this inner block item. False if this outerItem can't be considered to be before this inner item, or if outerItem is null.</returns>
        bool IsAbove(TOuterItem outerItem, IItemBlock<TInnerItem> itemBlock);
    }
}
