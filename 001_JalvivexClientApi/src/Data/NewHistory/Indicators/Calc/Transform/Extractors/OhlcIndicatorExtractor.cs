/*
 * Copies the open, high, low and close prices of OHLC points into four parallel double arrays for
 * an indicator calculation. GetInPointList builds them from a whole collection. CreateInPoints
 * allocates empty arrays of a given length. UpdateInPoint overwrites one slot of every array, so a
 * single changed point can be refreshed without rebuilding. The private constructor leaves
 * Instance as the only shared object.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;

using System;
using System.Collections.Generic;
using System.Linq;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors
{
    public class OhlcIndicatorExtractor : IIndicatorParentDataPointExtractor<DateTime, OhlcDataPoint,
        OhlcIndicatorInPoints>
    {
        private static readonly OhlcIndicatorExtractor instance = new OhlcIndicatorExtractor();


        private OhlcIndicatorExtractor()
        {
        }


        public static OhlcIndicatorExtractor Instance => instance;


        public OhlcIndicatorInPoints CreateInPoints(int length)
        {
            return new OhlcIndicatorInPoints(new double[length], new double[length], new double[length],
                new double[length]);
        }

        public OhlcIndicatorInPoints GetInPointList(ICollection<OhlcDataPoint> parentPoints)
        {
            // The collection is enumerated four times, once per array, so slot i refers to the
            // same point in all arrays only while its order is stable.
            return new OhlcIndicatorInPoints(parentPoints.Select(p => p.Open).ToArray(),
                parentPoints.Select(p => p.High).ToArray(),
                parentPoints.Select(p => p.Low).ToArray(),
                parentPoints.Select(p => p.Close).ToArray());
        }

        /// <summary>
        /// Each of the four arrays is written at the same index to keep the columns aligned, and an
        /// index past their length throws.
        /// </summary>
        public void UpdateInPoint(OhlcIndicatorInPoints inPoints, int inPointsIndex, OhlcDataPoint parentPoint)
        {
            inPoints.Open[inPointsIndex] = parentPoint.Open;
            inPoints.High[inPointsIndex] = parentPoint.High;
            inPoints.Low[inPointsIndex] = parentPoint.Low;
            inPoints.Close[inPointsIndex] = parentPoint.Close;
        }
    }
}
