/*
 * Builds a settings object of this type that mirrors a bars series. The constructor copies ticker,
 * interval, data range, filter phases and anti-aliasing from the given BarsSeriesSettings into
 * inherited fields without raising notifications, then subscribes to its PropertyChanged. Each
 * later change to one of those six properties is copied through this object's own setter, which
 * raises this object's notification in turn.
 */
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    public class VwapParentSeriesSettings : AggregatedMarketDataSeriesSettings, IVwapParentSeriesSettings
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, leaving the object unsubscribed
        /// and with its own defaults.
        /// </summary>
        private readonly BarsSeriesSettings barsSettings;
        public VwapParentSeriesSettings()
        {
        }

        public VwapParentSeriesSettings(BarsSeriesSettings barsSettings)
        {
            this.barsSettings = barsSettings;

            dataFrom = barsSettings.DataFrom;
            dataTo = barsSettings.DataTo;
            ticker = barsSettings.Ticker;
            interval = barsSettings.Interval;
            // Assigns the same collection instance, so phases added to or removed from the bars
            // settings' collection show here at once, without a copy.
            filterPhases = barsSettings.FilterPhases;
            antiAliasing = barsSettings.AntiAliasing;

            this.barsSettings.PropertyChanged += OnBarsSettingsPropertyChanged;
        }

        private void OnBarsSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only the six mirrored property names are handled; any other change on the bars
            // settings is ignored.
            switch (args.PropertyName)
            {
                case nameof(BarsSeriesSettings.Ticker):
                    Ticker = barsSettings.Ticker;
                    break;
                case nameof(BarsSeriesSettings.Interval):
                    Interval = barsSettings.Interval;
                    break;
                case nameof(BarsSeriesSettings.DataFrom):
                    DataFrom = barsSettings.DataFrom;
                    break;
                case nameof(BarsSeriesSettings.DataTo):
                    DataTo = barsSettings.DataTo;
                    break;
                case nameof(BarsSeriesSettings.FilterPhases):
                    FilterPhases = barsSettings.FilterPhases;
                    break;
                case nameof(BarsSeriesSettings.AntiAliasing):
                    AntiAliasing = barsSettings.AntiAliasing;
                    break;
            }
        }
    }
}
