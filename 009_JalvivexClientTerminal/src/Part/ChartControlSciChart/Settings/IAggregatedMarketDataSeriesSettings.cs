using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    /// <summary>
    /// Market data settings for a ticker and interval, limited to a time range and to trade phases.
    /// </summary>
    public interface IAggregatedMarketDataSeriesSettings : ISettingsBindingListMember, ITickerSeriesSettings
    {
        ChartIntervals Interval { get; set; }

        /// <summary>
        /// In what trade phases data should be requested.
        /// Null or empty string means only regular.
        /// </summary>
        ObservableCollection<TradeScheduleEventType> FilterPhases { get; set; }

        DateTime DataFrom { get; set; }

        /// <summary>
        /// A null DataTo leaves the range open-ended.
        /// </summary>
        DateTime? DataTo { get; set; }
    }
}
