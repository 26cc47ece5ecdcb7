using System;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models
{
    /// <summary>
    /// Names the series an event is about.
    /// </summary>
    public class SeriesArgs : EventArgs
    {
        public SeriesArgs(ISeriesViewModel series)
        {
            Series = series;
        }

        public ISeriesViewModel Series { get; }
    }
}
