/*
 * Turns one output array of computed doubles back into points keyed by the parent series' X
 * values, either as a whole sequence or as only the newest point. A single shared instance per
 * pair of type arguments serves every provider that uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders
{
    public class SingleIndicatorBuilder<TX, TParentDataPoint> : IIndicatorDataPointBuilder<TX, SingleIndicatorDataPoint<TX>, TParentDataPoint, SingleIndicatorOutPoints> where TX : IComparable where TParentDataPoint : IDataPoint<TX>
    {
        public static SingleIndicatorBuilder<TX, TParentDataPoint> Instance => instance;
        private static readonly SingleIndicatorBuilder<TX, TParentDataPoint> instance = new SingleIndicatorBuilder<TX, TParentDataPoint>();

        private SingleIndicatorBuilder()
        {
        }

        public SingleIndicatorOutPoints CreateOutPoints(int length)
        {
            // Allocates one array of the requested length; the calculation fills it from index 0.
            return new SingleIndicatorOutPoints(new double[length]);
        }

        public IEnumerable<SingleIndicatorDataPoint<TX>> BuildDataPointList(ICollection<TParentDataPoint> parentPoints, SingleIndicatorOutPoints outPoints)
        {
            var singleIndicators = outPoints.Indicator.Take(outPoints.ValidPoints);

            // Output index 0 belongs to the parent at InvalidPoints, so that many parents are
            // skipped and the rest are paired with the first ValidPoints values. For example, 10
            // parents with 4 invalid and 6 valid pair parents 4 to 9 with outputs 0 to 5. Zip
            // stops at the shorter side and runs only when the result is enumerated.
            return parentPoints.Skip(outPoints.InvalidPoints)
                .Zip(singleIndicators,
                    (parentPoint, indicator) => new SingleIndicatorDataPoint<TX>(parentPoint.X, indicator));
        }

        public SingleIndicatorDataPoint<TX>? BuildDataPoint(TParentDataPoint parentPoint, SingleIndicatorOutPoints outPoints)
        {
            // Returns the last valid value stamped with the given parent's X, or null when nothing
            // was computed; in that case the index of -1 is never used.
            var lastPointIndex = outPoints.ValidPoints - 1;
            return outPoints.ValidPoints != 0
                ? new SingleIndicatorDataPoint<TX>(parentPoint.X, outPoints.Indicator[lastPointIndex])
                : (SingleIndicatorDataPoint<TX>?) null;
        }
    }
}
