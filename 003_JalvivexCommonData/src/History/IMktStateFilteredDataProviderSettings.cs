using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.Common.Data.History
{
    /// <summary>
    /// Settings interface for creating data providers which deliver the bars that
    /// start in the specific trading periods. (e.g. Premarket, RTH, AfterMarket, Futures)
    /// </summary>
    public interface IMktStateFilteredDataProviderSettings : IDataProviderSettings
    {
        /// <summary>
        /// Trade schedule event types to get data of
        /// </summary>
        TradeScheduleEventType[] EventTypes { get; }
    }
}
