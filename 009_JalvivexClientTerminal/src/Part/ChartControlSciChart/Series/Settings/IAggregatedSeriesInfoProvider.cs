using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using SciChart.Charting.Numerics;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings
{
    /// <summary>
    /// Query parameters for aggregated data: ticker, interval, trade phases and a time range.
    /// </summary>
    public interface IAggregatedSeriesInfoProvider : INotifyPropertyChanged, IDisposable
    {
        string Ticker { get; set; }

        ChartIntervals Interval { get; set; }

        /// <summary>
        /// In what trade phases data should be requested.
        /// Null or empty string means only regular.
        /// </summary>
        ObservableCollection<TradeScheduleEventType> FilterPhases { get; set; }

        DateTime DataFrom { get; set; }

        /// <summary>
        /// A null DataTo leaves the range open at the end, so live data continues.
        /// </summary>
        DateTime? DataTo { get; set; }
    }
}
