/*
 * Immutable settings that identify a volume series: ticker, chart interval, the trade-schedule
 * event types to skip, and two flags for whether volume is shown in lots and whether fractional
 * lots are allowed. The event types are wrapped in a SkippedTradeScheduleEventList and read back
 * through it.
 */
using Jalvivex.ClientApi.Data.NewHistory.MktStateFiltering;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.ClientApi.Data.NewHistory.Volumes
{
    public struct VolumeProviderSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings, IMktStateFilteredDataProviderSettings
    {
        private readonly string ticker;
        private readonly ChartIntervals interval;
        private readonly SkippedTradeScheduleEventList eventList;
        private readonly bool showSizeInLots;
        /// <summary>
        /// Only has an effect in the provider when showSizeInLots is also true.
        /// </summary>
        private readonly bool showFractionalLots;

        #region Api
        public VolumeProviderSettings(string ticker, ChartIntervals interval, bool showSizeInLots, bool showFractionalLots, params TradeScheduleEventType[] eventTypes)
        {
            this.ticker = ticker;
            this.interval = interval;
            this.showSizeInLots = showSizeInLots;
            this.showFractionalLots = showFractionalLots;
            eventList = new SkippedTradeScheduleEventList(eventTypes);
        }

        #endregion

        #region ITickerDataProviderSettings

        public string Ticker
        {
            get { return ticker; }
        }

        public ChartIntervals Interval
        {
            get { return interval; }
        }

        public TradeScheduleEventType[] EventTypes
        {
            get { return eventList.EventTypes; }
        }

        public bool ShowSizeInLots
        {
            get { return showSizeInLots; }
        }

        public bool ShowFractionalLots
        {
            get { return showFractionalLots; }
        }

        #endregion

        public override string ToString()
        {
            // Gives a readable summary such as {Volumes ABC ~ Day - [], Show size in lots, Show
            // integer lots}; the doubled braces produce literal braces.
            return $"{{Volumes {ticker} ~ {interval} - [{string.Join(", ", EventTypes)}], {(showSizeInLots ? "Show size in lots" : "Show size in shares")}, {(showFractionalLots ? "Show fractional lots" : "Show integer lots")}}}";
        }
    }
}
