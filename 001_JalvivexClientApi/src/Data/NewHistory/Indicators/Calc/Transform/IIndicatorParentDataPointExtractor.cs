/*
 * Pulls indicator inputs from parent data points into an in-points buffer. CreateInPoints sizes
 * the buffer, GetInPointList builds one from a whole collection, and UpdateInPoint writes one
 * parent point at a given index.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform
{
    public interface IIndicatorParentDataPointExtractor<TParentX, TParentDataPoint, TInPoints>
        where TParentX : IComparable
        where TParentDataPoint : IDataPoint<TParentX>
        where TInPoints : AbstractIndicatorInPoints
    {
        TInPoints CreateInPoints(int length);

        TInPoints GetInPointList(ICollection<TParentDataPoint> parentPoints);

        void UpdateInPoint(TInPoints inPoints, int inPointsIndex, TParentDataPoint parentPoint);
    }
}
