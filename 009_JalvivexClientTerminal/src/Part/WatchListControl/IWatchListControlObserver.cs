using Jalvivex.ClientTerminal.Framework.Friendships;
using Jalvivex.ClientTerminal.Framework.Log;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Utils;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.RiskManagementLib.Model;
using Microsoft.JScript;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Upon;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.IO;
using System.Runtime.CompilerServices;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Enums;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Tradable;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Upon;
using Jalvivex.ClientTerminal.Framework.Friendships;
using Jalvivex.Common.Utils.MemberAccess;
using Jalvivex.Common.Utils.Threading;
using Jalvivex.Common.Utils.Exceptions;
using Jalvivex.ClientTerminal.Part.TradeControl.Core.ViewModel;
using Jalvivex.Common.Logging;
using Jalvivex.RiskManagementLib;
using Jalvivex.ClientTerminal.Framework.Extensions;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    /// <summary>
    /// Receives notice from the watch list control once its view has loaded; work that needs the
    /// view present should wait for this call.
    /// </summary>
    public interface IWatchListControlObserver
    {
        void HandleViewLoaded();
    }
}
