using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Framework.Settings.Collection {
    /// <summary>
    /// An item of an ISettingsBindingList: a backend that tells about changes of its properties.
    /// </summary>
    public interface ISettingsBindingListMember : ISettingsBackend, INotifyPropertyChanged {
    }
}
