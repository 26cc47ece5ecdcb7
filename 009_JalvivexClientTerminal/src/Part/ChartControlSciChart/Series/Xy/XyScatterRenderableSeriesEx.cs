/*
 * Extends SciChart's scatter series to expose its point marker as ActualPointMarker and to forward
 * the interface Loaded event to the element's Loaded event.
 */
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using System.Windows;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy
{
	public class XyScatterRenderableSeriesEx : XyScatterRenderableSeries, IBaseRenderableSeriesEx
	{
		public IPointMarker ActualPointMarker => GetPointMarker();

	    event RoutedEventHandler IBaseRenderableSeriesEx.Loaded
	    {
	        add { Loaded += value; }
	        remove { Loaded -= value; }
	    }
	}
}
