/*
 * Settings for a volumes series: line and fill colors default to one shared RGB value, and three
 * properties each raise a change notification in their setter. The view model reacts to the two
 * lot flags by requesting a new data provider.
 */
using System.Diagnostics;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes
{
    [DebuggerDisplay("Volumes \"{Name}\" {Ticker}")]
    public class VolumesSeriesSettings : AggregatedMarketDataSeriesSettings, IVolumesSeriesSettings
    {
        protected XyDisplayStyle displayStyle;

        protected bool showSizeInLots;

        /// <summary>
        /// Fractional lots default to on, while size in lots and display style start at their type
        /// defaults.
        /// </summary>
        protected bool showFractionalLots = true;

        public VolumesSeriesSettings()
        {
            lineColor = System.Drawing.Color.FromArgb(29, 136, 188);
            fillColor = System.Drawing.Color.FromArgb(29, 136, 188);
        }

        public virtual XyDisplayStyle DisplayStyle
        {
            get { return displayStyle; }

            set
            {
                displayStyle = value;
                NotifyPropertyChanged(() => DisplayStyle);
            }
        }

        public virtual bool ShowSizeInLots
        {
            get { return showSizeInLots; }

            set
            {
                // The setter notifies on every assignment, including one that leaves the value
                // unchanged.
                showSizeInLots = value;
                NotifyPropertyChanged(() => ShowSizeInLots);
            }
        }

        public virtual bool ShowFractionalLots
        {
            get { return showFractionalLots; }

            set
            {
                showFractionalLots = value;
                NotifyPropertyChanged(() => ShowFractionalLots);
            }
        }
    }
}
