/*
 * Holds the settings of a chart series drawn from aggregated market data: the bar interval, the
 * trade-schedule phases used as a filter, and the start and optional end of the requested data
 * range. Every setter stores the value and then calls NotifyPropertyChanged, even when the new
 * value equals the old one.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    [DebuggerDisplay("AggregatedSeries \"{Name}\" {Ticker} {Interval}")]
    public class AggregatedMarketDataSeriesSettings : TickerSeriesSettings, IAggregatedMarketDataSeriesSettings
    {
        protected ChartIntervals interval;
        protected ObservableCollection<TradeScheduleEventType> filterPhases = new ObservableCollection<TradeScheduleEventType>();
        /// <summary>
        /// Evaluated once per instance, so the default start is four days before the local time at
        /// which the object was created; dataTo starts null, leaving the end unset.
        /// </summary>
        protected DateTime dataFrom = DateTime.Now.AddDays(-4);
        protected DateTime? dataTo = null;

        public virtual ChartIntervals Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                NotifyPropertyChanged(() => Interval);
            }
        }

        public virtual ObservableCollection<TradeScheduleEventType> FilterPhases
        {
            get { return filterPhases; }
            set
            {
                // Replacing the collection raises this notification, but adding or removing phases
                // inside it does not; those changes surface only through the collection's own
                // CollectionChanged event.
                filterPhases = value;
                NotifyPropertyChanged(() => FilterPhases);
            }
        }

        public virtual DateTime DataFrom
        {
            get { return dataFrom; }
            set
            {
                dataFrom = value;
                NotifyPropertyChanged(() => DataFrom);
            }
        }

        public virtual DateTime? DataTo
        {
            get { return dataTo; }
            set
            {
                dataTo = value;
                NotifyPropertyChanged(() => DataTo);
            }
        }
    }
}
