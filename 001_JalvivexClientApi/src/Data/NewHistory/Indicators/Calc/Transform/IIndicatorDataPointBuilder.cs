/*
 * Turns parent data points into indicator data points through an out-points buffer.
 * CreateOutPoints sizes that buffer by length, and BuildDataPointList converts a whole parent
 * collection. BuildDataPoint converts one parent point and may return null.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform
{
    public interface IIndicatorDataPointBuilder<TX, TDataPoint, TParentDataPoint, TOutPoints>
        where TX : IComparable
        where TDataPoint : struct, IDataPoint<TX>
        where TParentDataPoint : IDataPoint<TX>
        where TOutPoints : AbstractIndicatorOutPoints
    {
        TOutPoints CreateOutPoints(int length);

        IEnumerable<TDataPoint> BuildDataPointList(
            ICollection<TParentDataPoint> parentPoints, TOutPoints outPoints);

        TDataPoint? BuildDataPoint(TParentDataPoint parentPoint, TOutPoints outPoints);
    }
}
