/*
 * One block of a segmented collection, exposing its items as an ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting {
    public interface IItemBlock<TItem> {
        ObservableCollection<TItem> ItemCollection { get; }
    }
}
