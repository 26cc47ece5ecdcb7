/*
 * One link group in settings: its id, link info, color, and its string items. It sits in settings
 * binding lists, can be saved, and raises property change notices.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using System.Collections.ObjectModel;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkGroupSettings : ISettingsBindingListMember, ISettingsBackend, ISavable, INotifyPropertyChanged
    {
        string LinkId { get; set; }
        LinkInfoWrapper LinkInfo { get; set; }
        StorableColor LinkColor { get; set; }
        /// <summary>
        /// Observable, so items added to or removed from the group can be watched.
        /// </summary>
        ObservableCollection<string> Items { get; set; }
    }
}
