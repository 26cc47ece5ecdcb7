/*
 * Pairs a data point with an integer index, holding both as read-only values set at construction.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public class OrderedDataPoint<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
    {
        public OrderedDataPoint(TDataPoint point, int index)
        {
            Point = point;
            Index = index;
        }

        public TDataPoint Point { get; }

        public int Index { get; }
    }
}
