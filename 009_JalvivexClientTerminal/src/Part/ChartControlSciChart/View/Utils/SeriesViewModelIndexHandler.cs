/*
 * Delegate with the same signature as OnChartPanelViewModelSeriesBecameMain: panel, series view
 * model and series index.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public delegate void SeriesViewModelIndexHandler(ChartPanelViewModel sender, ISeriesViewModel seriesViewModel, int seriesIndex);
}
