/*
 * Callbacks for an item added at an index, removed from its old index, or moved between two
 * indices.
 */
namespace Jalvivex.ClientTerminal.Framework.Settings.Utils {
    public delegate void ItemAdditionHandler<in TItem>(TItem item, int index);

    public delegate void ItemRemovalHandler<in TItem>(TItem item, int oldIndex);

    public delegate void ItemMoveHandler<in TItem>(TItem item, int oldIndex, int newIndex);
}
