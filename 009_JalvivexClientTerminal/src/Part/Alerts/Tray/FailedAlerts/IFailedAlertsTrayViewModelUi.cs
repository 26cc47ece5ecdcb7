/*
 * UI-side contract for the failed-alerts tray entry, exposing only Show and Hide; both carry the
 * IsAsync attribute from the threading resolution namespace.
 */
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray.FailedAlerts
{
    public interface IFailedAlertsTrayViewModelUi
    {
        [IsAsync]
        void Show();

        [IsAsync]
        void Hide();
    }
}
