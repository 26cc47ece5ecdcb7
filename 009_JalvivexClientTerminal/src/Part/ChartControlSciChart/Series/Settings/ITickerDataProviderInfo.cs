/*
 * Disposable description of a ticker data request. It gives the ticker, the chart interval, and
 * the trade phase filter as an array, all get-only. SetDataProvider takes a history data provider
 * typed by the same point and settings parameters.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings
{
    public interface ITickerDataProviderInfo<TX, TDataPoint, in TDataProviderSettings> : IDisposable 
        where TX : IComparable 
        where TDataPoint : IDataPoint<TX>
        where TDataProviderSettings : IDataProviderSettings
    {
        string Ticker { get; }
        ChartIntervals Interval { get; }
        TradeScheduleEventType[] FilterPhases { get; }
        void SetDataProvider(IHistoryDataProvider<TX, TDataPoint, TDataProviderSettings> dataProvider);
    }
}
