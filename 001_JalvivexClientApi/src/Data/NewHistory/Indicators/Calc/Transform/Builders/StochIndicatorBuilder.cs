/*
 * Builds stochastic points from two parallel output arrays, SlowK and SlowD, pairing them with
 * OHLC bars by X. It uses the skip-and-pair layout of single-value output: output index 0 belongs
 * to the parent at index InvalidPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders
{
    public class StochIndicatorBuilder : IIndicatorDataPointBuilder<DateTime, StochIndicatorDataPoint, OhlcDataPoint, StochIndicatorOutPoints>
    {
        public static StochIndicatorBuilder Instance => instance;
        private static readonly StochIndicatorBuilder instance = new StochIndicatorBuilder();

        private StochIndicatorBuilder()
        {
        }

        public StochIndicatorOutPoints CreateOutPoints(int length)
        {
            // Both arrays get the same length, so one index addresses the same bar in each.
            return new StochIndicatorOutPoints(new double[length], new double[length]);
        }

        public IEnumerable<StochIndicatorDataPoint> BuildDataPointList(ICollection<OhlcDataPoint> parentPoints, StochIndicatorOutPoints outPoints)
        {
            var slowK = outPoints.SlowK.Take(outPoints.ValidPoints);
            var slowD = outPoints.SlowD.Take(outPoints.ValidPoints);

            // This is an iterator, so nothing runs until enumeration. The using blocks dispose all
            // three enumerators, even when a caller stops early.
            using (var enumeratorParentPoints = parentPoints.Skip(outPoints.InvalidPoints).GetEnumerator())
            using (var enumeratorSlowK = slowK.GetEnumerator())
            using (var enumeratorSlowD = slowD.GetEnumerator())
            {
                // The loop ends as soon as any sequence runs out. Because && short-circuits, later
                // enumerators are not advanced once an earlier one is exhausted.
                while (enumeratorParentPoints.MoveNext() &&
                       enumeratorSlowK.MoveNext() &&
                       enumeratorSlowD.MoveNext())
                {
                    yield return new StochIndicatorDataPoint(
                        enumeratorParentPoints.Current.X, 
                        enumeratorSlowK.Current, 
                        enumeratorSlowD.Current);
                }
            }
        }

        public StochIndicatorDataPoint? BuildDataPoint(OhlcDataPoint parentPoint, StochIndicatorOutPoints outPoints)
        {
            var lastPointIndex = outPoints.ValidPoints - 1;

            // The newest bar's values come from index ValidPoints-1 of both arrays; with no valid
            // points the result is null.
            return outPoints.ValidPoints != 0
                ? new StochIndicatorDataPoint(parentPoint.X, outPoints.SlowK[lastPointIndex], outPoints.SlowD[lastPointIndex])
                : (StochIndicatorDataPoint?) null;
        }
    }
}
