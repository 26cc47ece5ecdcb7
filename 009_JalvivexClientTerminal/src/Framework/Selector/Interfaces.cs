/*
 * Selector items raise property changes and show a display name; providers expose an observable
 * item list and a SyncRoot object.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Framework.Selector {
    public interface ISelectorItem : INotifyPropertyChanged {
        string DisplayName { get; }
    }

    public interface ISelectorItemProvider<TItem> where TItem : ISelectorItem {
        ObservableCollection<TItem> Items { get; }
        object SyncRoot { get; }
    }
}
