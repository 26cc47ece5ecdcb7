/*
 * Base block holding an observable list of menu items; the list is created once in the constructor
 * and cannot be replaced from outside.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Part.WindowMenu;

namespace Jalvivex.ClientTerminal.Framework.Menu
{
    public class MenuItemBlock : IItemBlock<MenuItemModel>
    {
        public MenuItemBlock()
        {
            ItemCollection = new ObservableCollection<MenuItemModel>();
        }

        public ObservableCollection<MenuItemModel> ItemCollection { get; private set; }
    }
}
