/*
 * Works out the ticker, chart interval and market-phase filter for an indicator's data provider by
 * searching the provider's settings and then the chain of parent settings behind it.
 * SetDataProvider clears the cached settings, fills them through the recursive CheckSettings, and
 * rejects a provider that has no ticker or aggregation settings anywhere in that chain. The three
 * properties then read from the cached objects, so SetDataProvider must succeed before Ticker or
 * Interval is read. Dispose does nothing.
 */
using System;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public class IndicatorDataProviderInfo<TDataProviderSettings> : ITickerDataProviderInfo<DateTime, SingleIndicatorDataPoint<DateTime>, TDataProviderSettings>, IDisposable
        where TDataProviderSettings : IDataProviderSettings, IDataProviderParameters
    {
        #region Members
        private ITickerDataProviderSettings tickerSettings = null;
        private IAggregatedChartDataProviderSettings aggregationSettings = null;
        private IMktStateFilteredDataProviderSettings marketStateSettings = null;

        /// <summary>
        /// Shared zero-length array, so FilterPhases returns an empty array rather than null when
        /// no market-state settings were found.
        /// </summary>
        private static readonly TradeScheduleEventType[] emptyEventTypes = new TradeScheduleEventType[0];
        #endregion

        #region ITickerDataProviderInfo
        public string Ticker => tickerSettings.Ticker;
        public ChartIntervals Interval => aggregationSettings.Interval;
        public TradeScheduleEventType[] FilterPhases => marketStateSettings == null ? emptyEventTypes : marketStateSettings.EventTypes;
        #endregion

        #region Methods
        /// <summary>
        /// Fills each cached field from the first settings object in the chain that implements its
        /// interface. A field is only assigned while it is still null, so the nearest match wins.
        /// For example, indicator settings that implement only IDataProviderParameters leave all
        /// three fields null, and the recursion into their parent's Settings fills them. A null
        /// settings value fails every cast and type test, which ends the walk.
        /// </summary>
        private void CheckSettings(IDataProviderSettings settings)
        {
            if (tickerSettings == null)
            {
                tickerSettings = settings as ITickerDataProviderSettings;
            }
            if (aggregationSettings == null)
            {
                aggregationSettings = settings as IAggregatedChartDataProviderSettings;
            }
            if (marketStateSettings == null)
            {
                marketStateSettings = settings as IMktStateFilteredDataProviderSettings;
            }
            if (settings is IDataProviderParameters parent)
            {
                CheckSettings(parent.Settings);
            }
        }

        public void SetDataProvider(IHistoryDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>, TDataProviderSettings> dataProvider)
        {
            // Clearing first stops settings kept from an earlier provider from shadowing the new
            // provider's chain, since CheckSettings never overwrites a non-null field.
            tickerSettings = null;
            aggregationSettings = null;
            marketStateSettings = null;
            CheckSettings(dataProvider.Settings);
            if (tickerSettings == null)
            {
                throw new InvalidOperationException("No ticker settings found in the supplied data provider.");
            }
            if(aggregationSettings == null)
            {
                throw new InvalidOperationException("No aggregation settings found in the supplied data provider.");
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {

        }
        #endregion
    }
}
