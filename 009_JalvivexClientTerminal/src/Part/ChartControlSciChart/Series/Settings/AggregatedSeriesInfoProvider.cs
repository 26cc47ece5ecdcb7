/*
 * Exposes a market data series' query parameters by delegating every property to the settings it
 * was given, so reads and writes go straight through with no copy or cache. Each settings change
 * is raised again with this provider as sender and the original event args.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings
{
    /// <summary>
    /// Reads and writes the query parameters straight on the series' own settings and passes on
    /// their change notifications. Dispose detaches from the settings.
    /// </summary>
    public class AggregatedSeriesInfoProvider : IAggregatedSeriesInfoProvider
    {
        private readonly IAggregatedMarketDataSeriesSettings settings;

        public AggregatedSeriesInfoProvider(IAggregatedMarketDataSeriesSettings settings)
        {
            this.settings = settings;
            // Subscribed for the provider's whole life. The matching detach is in Dispose, so a
            // provider that is never disposed stays reachable from the settings.
            settings.PropertyChanged += OnSettingsPropertyChanged;
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Ticker { get => settings.Ticker; set => settings.Ticker = value; }

        public ChartIntervals Interval { get => settings.Interval; set => settings.Interval = value; }

        public ObservableCollection<TradeScheduleEventType> FilterPhases { get => settings.FilterPhases; set => settings.FilterPhases = value; }

        public DateTime DataFrom { get => settings.DataFrom; set => settings.DataFrom = value; }

        public DateTime? DataTo { get => settings.DataTo; set => settings.DataTo = value; }

        public void Dispose()
        {
            settings.PropertyChanged -= OnSettingsPropertyChanged;
        }
    }
}
