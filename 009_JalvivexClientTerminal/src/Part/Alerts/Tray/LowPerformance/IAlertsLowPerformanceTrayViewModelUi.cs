/*
 * Show and Hide contract for the low-performance alerts tray view model, both marked IsAsync.
 */
using System.Runtime.CompilerServices;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray.LowPerformance
{
    public interface IAlertsLowPerformanceTrayViewModelUi
    {
        [IsAsync]
        void Show();

        [IsAsync]
        void Hide();
    }
}
