/*
 * Splits the market-state annotation block into two contracts. The background side only
 * unsubscribes, and the UI side redraws from a market schedule container or clears. Every member
 * is marked IsAsync.
 */
using Jalvivex.ClientApi.Data.MarketSchedule;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.MarketStateMarkers
{
    public interface IMarketStateAnnotationBlockBg
    {
        [IsAsync]
        void Unsubscribe();
    }

    public interface IMarketStateAnnotationBlockUI
    {
        [IsAsync]
        void Update(MarketScheduleContainer container);

        [IsAsync]
        void DoClear();
    }
}
