// ReSharper disable once CheckNamespace
namespace Jalvivex.ClientApi.Data.NewHistory.MktStateFilteringOhlcv
{
    using System;   
    using Jalvivex.Common.Data.History;
    using Jalvivex.Common.Data.Generic.Provider;
    using Jalvivex.Common.Data.History.Ohlcv;
    using Jalvivex.Common.TradeSchedule;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.ClientApi.Data.NewHistory.MktStateFiltering;

    /// <summary>
    /// Immutable value settings; the phase types are stored through SkippedTradeScheduleEventList.
    /// </summary>
    public struct MktStateFilteringOhlcvProviderSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings, IMktStateFilteredDataProviderSettings
    {
        private readonly string ticker;
        private readonly ChartIntervals interval;
        private readonly SkippedTradeScheduleEventList eventList;

        /// <summary> Initializes a new instance of the <see cref="MktStateFilteringOhlcvProviderSettings" /> struct. </summary>
        public MktStateFilteringOhlcvProviderSettings(string ticker, ChartIntervals interval, TradeScheduleEventType[] eventTypes)
        {
            this.ticker = ticker;
            this.interval = interval;
            // Equality and the event list order depend on SkippedTradeScheduleEventList, which
            // wraps the passed array.
            this.eventList = new SkippedTradeScheduleEventList(eventTypes);
        }

        /// <summary> Gets symbol name or logical alias for downloading data for (e.g. symbol name or alias for RTH). </summary>
        public string Ticker { get { return this.ticker; } }

        /// <summary> Gets the specific interval length for new OHLCV bars. </summary>
        public ChartIntervals Interval { get { return this.interval; } }

        /// <summary> Gets the phase types that are applicable for filtering (if phase equals to any type from this list - this phase will be skipped). </summary>
        public TradeScheduleEventType[] EventTypes { get { return this.eventList.EventTypes; } }

        /// <summary> Returns a <see cref="System.String" /> that represents this instance. </summary>
        /// <returns> A <see cref="System.String" /> that represents this instance. </returns>
        public override string ToString()
        {
            // Doubled braces print literal braces, e.g. "{FilteredOhlcv ES ~ Min1 - [Close,
            // PreOpen]}".
            return string.Format("{{FilteredOhlcv {0} ~ {1} - [{2}]}}", this.ticker, this.interval, string.Join(", ", this.EventTypes));
        }
    }
}
