/*
 * Provides trade schedule events per major market. It returns them either directly as a list or
 * later through a callback, and a Guid request id, returned or supplied, is what CancelRequest
 * takes. It also offers subscriptions that return an IDisposable, the current phase, and Start and
 * Stop.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule
{
    public interface IMarketScheduleProvider
    {
        List<TradeScheduleEvent> GetEvents(MajorMarkets market, DateTime start, DateTime end);
        Guid GetEvents(
            MajorMarkets market, 
            DateTime start,
            DateTime? end,
            Action<MarketScheduleRequestResult> callback);
        void GetEvents(
            MajorMarkets market,
            DateTime start,
            DateTime? end,
            Action<MarketScheduleRequestResult> callback,
            Guid requestId);
        void CancelRequest(Guid id);

        IDisposable Subscribe(MajorMarkets market, Action<IEnumerable<TradeScheduleEvent>> handler);

        TradeScheduleEvent? GetCurrentMarketPhase(MajorMarkets market);

        void Start();

        void Stop();
    }
}
