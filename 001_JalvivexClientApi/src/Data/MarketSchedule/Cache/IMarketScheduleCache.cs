using System;
using System.Threading;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule.Cache
{
    /// <summary>
    /// Represents Market Schedule cache for specific market
    /// </summary>
    public interface IMarketScheduleCache
    {
        /// <summary>
        /// Market
        /// </summary>
        MajorMarkets Market { get; }

        /// <summary>
        /// Return Market Schedule event in specified time. Null if not found
        /// </summary>
        TradeScheduleEvent? GetPhase(DateTime time);

        /// <summary>
        /// Return Market Schedule event in specified time. Null if not found
        /// </summary>
        TradeScheduleEvent? GetPhase(DateTimeOffset time);

        /// <summary>
        /// Return Market Schedule event for the current moment. Null if not found
        /// </summary>
        TradeScheduleEvent? GetCurrentPhase();

        /// <summary>
        /// Return Market Schedule events for interval
        /// </summary>
        TradeScheduleEvent[] GetPhases(DateTime from, DateTime to);

        /// <summary>
        /// The returned handle is signaled once the interval is present in the cache; a null end
        /// leaves the interval open.
        /// </summary>
        WaitHandle EnsureTimeInterval(DateTime from, DateTime? to);

        /// <summary>
        /// Raised with the events that were added or changed.
        /// </summary>
        event Action<System.Collections.Generic.IEnumerable<TradeScheduleEvent>> OnUpdate;
    }
}
