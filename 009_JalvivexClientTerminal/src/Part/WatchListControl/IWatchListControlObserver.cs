/*
 * Lets the watch list control report back to whatever observes it; the only signal it defines is
 * that its view has finished loading, and the implementer decides what follows.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System.Runtime.CompilerServices;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.RiskManagementLib;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public interface IWatchListControlObserver
    {
        void HandleViewLoaded();
    }
}
