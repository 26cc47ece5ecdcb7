using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientApi.WatchLists.DataModel;
using Jalvivex.ClientTerminal.Framework.Effect;
using Jalvivex.ClientTerminal.Framework.Exceptions;
using Jalvivex.ClientTerminal.Framework.Manager.Core;
using Jalvivex.ClientTerminal.Framework.Session;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Startup;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.CommonRowControl.View;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Exceptions;
using Jalvivex.ClientTerminal.Framework.Session.ScreenSession;
using Jalvivex.ClientTerminal.Framework.Friendships;
using Jalvivex.ClientTerminal.Framework.Utils;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Tradable;
using Jalvivex.Common.Transport.Tcp.Messages.Data.WatchLists;
using Jalvivex.RiskManagementLib.Model;
using Jalvivex.Common.Utils.Extensions;

namespace Jalvivex.ClientTerminal.Part.WatchListForm
{
    /// <summary>
    /// Notified by the watch list form when it has loaded and when it should be activated.
    /// </summary>
    public interface IWatchListFormObserver
    {
        void HandleLoaded();
        void ActivateView();
    }
}
