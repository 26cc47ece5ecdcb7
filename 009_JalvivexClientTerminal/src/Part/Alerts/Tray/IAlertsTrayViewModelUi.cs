/*
 * Show and Hide contract for the Ui side of the alerts tray view model; each is marked with the
 * IsAsync attribute from the threading resolution namespace.
 */
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.View;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray
{
    public interface IAlertsTrayViewModelUi
    {
        [IsAsync]
        void Show();

        [IsAsync]
        void Hide();
    }
}
