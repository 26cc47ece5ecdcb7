/*
 * Delegate for handlers told of a new data point on a panel's series, with the point's index;
 * TDataPoint is contravariant.
 */
using System;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils
{
    public delegate void PanelPointHandler<TX, in TDataPoint>(ChartPanelViewModel panel, ISeriesViewModel<TX> series, TDataPoint newPoint, int newIndex)
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>;
}
