/*
 * One watch list entry as stored in settings: a ticker symbol that is also a settings binding list
 * member, a settings backend and savable, and raises property-change notifications so bound views
 * see ticker edits.
 */
using System.ComponentModel;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Microsoft.Win32;
using System.Reactive;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public interface IWatchListItem : ISettingsBindingListMember, ISettingsBackend, ISavable, INotifyPropertyChanged
    {
        string Ticker { get; set; }
    }
}
