using System.ComponentModel;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Extensions;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Session.ScreenSession;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Utils;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common;
using Jalvivex.Common.Logging;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils.Exceptions;
using Jalvivex.RiskManagementLib.Model;
using Microsoft.Win32;
using System.Reactive;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Tradable;
using Jalvivex.ClientTerminal.Framework.Session.Friendships;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Microsoft.JScript;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    /// <summary>
    /// One stored watch list entry, a ticker, kept as a member of a settings binding list.
    /// </summary>
    public interface IWatchListItem : ISettingsBindingListMember, ISettingsBackend, ISavable, INotifyPropertyChanged
    {
        string Ticker { get; set; }
    }
}
