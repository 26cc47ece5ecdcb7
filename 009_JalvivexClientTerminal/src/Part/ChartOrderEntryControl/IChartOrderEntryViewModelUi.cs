/*
 * UI-side hook for a rejected order, which receives the rejection message and is marked IsAsync.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    public interface IChartOrderEntryViewModelUi
    {
        [IsAsync]
        void OnOrderRejected(string message);
    }
}
