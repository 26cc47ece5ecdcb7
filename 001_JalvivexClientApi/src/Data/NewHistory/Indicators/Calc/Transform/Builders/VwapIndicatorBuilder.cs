/*
 * Builds VWAP points from three parallel output arrays, the indicator line and the upper and lower
 * deviation bands, and pairs them with OHLCV bars by X. Output index 0 belongs to the parent at
 * index InvalidPoints, so the first InvalidPoints bars get no point. BuildDataPointList yields one
 * point per valid bar, while BuildDataPoint returns only the newest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.Common.Data.History.Ohlcv;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders
{
    public class VwapIndicatorBuilder : IIndicatorDataPointBuilder<DateTime, VwapIndicatorDataPoint, OhlcvDataPoint, VwapIndicatorOutPoints>
    {
        public static VwapIndicatorBuilder Instance => instance;
        private static readonly VwapIndicatorBuilder instance = new VwapIndicatorBuilder();

        private VwapIndicatorBuilder()
        {
        }

        public VwapIndicatorOutPoints CreateOutPoints(int length)
        {
            // Three arrays of one length, so a single index picks the same bar across the line and
            // both bands.
            return new VwapIndicatorOutPoints(new double[length], new double[length], new double[length]);
        }

        public IEnumerable<VwapIndicatorDataPoint> BuildDataPointList(ICollection<OhlcvDataPoint> parentPoints, VwapIndicatorOutPoints outPoints)
        {
            // The line and both bands are cut to ValidPoints, so the unwritten tail of each array
            // is never paired with a bar.
            var lowerStandardDeviations = outPoints.LowerStandardDeviations.Take(outPoints.ValidPoints);
            var indicatorDatapoint = outPoints.Indicator.Take(outPoints.ValidPoints);
            var upperStandardDeviations = outPoints.UpperStandardDeviations.Take(outPoints.ValidPoints);

            // Lazy iterator: the enumerators are created on the first MoveNext of the result and
            // disposed by the using blocks when enumeration ends or is abandoned.
            using (var enumeratorParentPoints = parentPoints.Skip(outPoints.InvalidPoints).GetEnumerator())
            using (var enumeratorLowerStandardDeviations = lowerStandardDeviations.GetEnumerator())
            using (var enumeratorIndicatorDatapoint = indicatorDatapoint.GetEnumerator())
            using (var enumeratorUpperStandardDeviations = upperStandardDeviations.GetEnumerator())
            {
                // Stops at the shortest of the four sequences. With 10 bars, 3 invalid and 7
                // valid, bars 3 to 9 pair with outputs 0 to 6.
                while (enumeratorParentPoints.MoveNext() &&
                       enumeratorLowerStandardDeviations.MoveNext() &&
                       enumeratorIndicatorDatapoint.MoveNext() &&
                       enumeratorUpperStandardDeviations.MoveNext())
                {
                    // The constructor takes the line, then the upper band, then the lower band,
                    // which differs from the order in which the enumerators advance; keep the
                    // arguments matched by name when editing.
                    yield return new VwapIndicatorDataPoint(
                        enumeratorParentPoints.Current.X,
                        enumeratorIndicatorDatapoint.Current,
                        enumeratorUpperStandardDeviations.Current,
                        enumeratorLowerStandardDeviations.Current);
                }
            }
        }

        public VwapIndicatorDataPoint? BuildDataPoint(OhlcvDataPoint parentPoint, VwapIndicatorOutPoints outPoints)
        {
            var lastPointIndex = outPoints.ValidPoints - 1;

            // Null when no value was computed; otherwise all three values come from index
            // ValidPoints-1.
            return outPoints.ValidPoints != 0 ?
                new VwapIndicatorDataPoint(
                    parentPoint.X,
                    outPoints.Indicator[lastPointIndex],
                    outPoints.UpperStandardDeviations[lastPointIndex],
                    outPoints.LowerStandardDeviations[lastPointIndex])
                : (VwapIndicatorDataPoint?) null;
        }
    }
}
