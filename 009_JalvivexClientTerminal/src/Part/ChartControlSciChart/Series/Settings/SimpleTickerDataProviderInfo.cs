/*
 * Reads the ticker, interval and filter phases directly from a data provider's own settings. The
 * generic constraint requires one settings type to carry the ticker, aggregation and market-state
 * interfaces together, so no parent chain is searched. SetDataProvider stores the settings and the
 * properties read from them on each access. Dispose does nothing.
 */
using System;

using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.History;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings
{
    public class SimpleTickerDataProviderInfo<TX, TDataPoint, TDataProviderSettings> : ITickerDataProviderInfo<TX, TDataPoint, TDataProviderSettings>, IDisposable
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
        where TDataProviderSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings,
        IMktStateFilteredDataProviderSettings, IDataProviderSettings
    {
        #region Members
        private TDataProviderSettings dataProviderSettings;
        #endregion

        #region IDisposable
        public void Dispose()
        {
        }
        #endregion

        #region ITickerDataProviderInfo
        public string Ticker => dataProviderSettings.Ticker;
        public ChartIntervals Interval => dataProviderSettings.Interval;
        /// <summary>
        /// EventTypes is returned as it is, with no substitute when it is null.
        /// </summary>
        public TradeScheduleEventType[] FilterPhases => dataProviderSettings.EventTypes;
        #endregion

        #region Methods
        public void SetDataProvider(IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> dataProvider)
        {
            // Calling this again replaces the stored settings. Until the first call the properties
            // read from a default value.
            dataProviderSettings = dataProvider.Settings;
        }
        #endregion
    }
}
