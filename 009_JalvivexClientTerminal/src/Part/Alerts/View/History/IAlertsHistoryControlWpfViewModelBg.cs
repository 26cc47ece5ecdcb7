using System.Runtime.CompilerServices;
using Jalvivex.Common.Utils.Model;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
    /// <summary>
    /// Background-thread work for the history grid. The calls are queued and do not block the
    /// caller.
    /// </summary>
    public interface IAlertsHistoryControlWpfViewModelBg
    {
        [IsAsync]
        void ApplySettingsImpl(IAlertsTabControlSettingsFrontend newsettings);

        /// <summary>
        /// Reads the stored history and hands each record to the UI side as a row.
        /// </summary>
        [IsAsync]
        void LoadHistory();
    }
}
