/*
 * Renderable series extension exposing the point marker in effect and a routed Loaded event.
 */
using System.Windows;
using SciChart.Charting.Visuals.PointMarkers;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy
{
    public interface IBaseRenderableSeriesEx
    {
        IPointMarker ActualPointMarker { get; }
        event RoutedEventHandler Loaded;
    }
}
