using Jalvivex.ClientTerminal.Framework.Selector;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.Selector {

    /// <summary>
    /// ViewModelUI for a basic selector, based on a single listbox
    /// </summary>
    public interface ISimpleWpfSelectorViewModelUI<TItem> where TItem : ISelectorItem {

        /// <summary>
        /// Can be called on a random thread, should marshal to dispatcher thread anyway.
        /// </summary>
        [IsAsync]
        void SetItemProvideImpl(ISelectorItemProvider<TItem> itemProvider);

        /// <summary>
        /// Can firstly be called on a random thread, should marshall to UI thread anyway.
        /// </summary>
        [IsAsync]
        void OnItemAdded(TItem item, int index);

        /// <summary>
        /// Can firstly be called on a random thread, should marshall to UI thread anyway.
        /// </summary>
        [IsAsync]
        void OnItemRemoved(TItem item, int oldindex);

        /// <summary>
        /// Can firstly be called on a random thread, should marshall to UI thread anyway.
        /// </summary>
        [IsAsync]
        void OnItemMoved(TItem item, int oldindex, int newindex);
    }
}
