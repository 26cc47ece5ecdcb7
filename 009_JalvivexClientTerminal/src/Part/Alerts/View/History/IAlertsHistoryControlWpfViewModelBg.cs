/*
 * Calls on the Bg side of the alerts history view model, both marked IsAsync. ApplySettingsImpl
 * takes a tab control settings frontend, and LoadHistory takes nothing.
 */
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
    public interface IAlertsHistoryControlWpfViewModelBg
    {
        [IsAsync]
        void ApplySettingsImpl(IAlertsTabControlSettingsFrontend newsettings);

        [IsAsync]
        void LoadHistory();
    }
}
