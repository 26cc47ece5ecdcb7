/*
 * Copies the high and low prices of OHLC points into two parallel double arrays for an indicator
 * calculation. GetInPointList builds both arrays from a whole collection. CreateInPoints allocates
 * empty ones. UpdateInPoint overwrites a single slot in place, so one point can be refreshed
 * without rebuilding the arrays. The private constructor leaves Instance as the only shared
 * object.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;

using System;
using System.Collections.Generic;
using System.Linq;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors
{
    public class HlIndicatorExtractor : IIndicatorParentDataPointExtractor<DateTime, OhlcDataPoint, HlIndicatorInPoints>
    {
        private static readonly HlIndicatorExtractor instance = new HlIndicatorExtractor();


        private HlIndicatorExtractor()
        {
        }


        public static HlIndicatorExtractor Instance => instance;


        public HlIndicatorInPoints CreateInPoints(int length)
        {
            return new HlIndicatorInPoints(new double[length], new double[length]);
        }

        public HlIndicatorInPoints GetInPointList(ICollection<OhlcDataPoint> parentPoints)
        {
            // The collection is enumerated once for each array, so slot i in both arrays matches
            // only while the collection's order stays the same between the two passes.
            return new HlIndicatorInPoints(parentPoints.Select(p => p.High).ToArray(),
                parentPoints.Select(p => p.Low).ToArray());
        }

        /// <summary>
        /// The index has to be inside the arrays' length, or the array write throws.
        /// </summary>
        public void UpdateInPoint(HlIndicatorInPoints inPoints, int inPointsIndex, OhlcDataPoint parentPoint)
        {
            inPoints.High[inPointsIndex] = parentPoint.High;
            inPoints.Low[inPointsIndex] = parentPoint.Low;
        }
    }
}
