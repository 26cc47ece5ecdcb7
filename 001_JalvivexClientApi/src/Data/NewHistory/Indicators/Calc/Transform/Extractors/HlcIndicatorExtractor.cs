/*
 * Copies the high, low and close prices of OHLC points into three parallel double arrays for an
 * indicator calculation. GetInPointList builds the arrays from a whole collection, CreateInPoints
 * allocates empty ones and UpdateInPoint overwrites one slot in place for a single changed point.
 * The private constructor leaves Instance as the only shared object.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;

using System;
using System.Collections.Generic;
using System.Linq;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors
{
    public class HlcIndicatorExtractor : IIndicatorParentDataPointExtractor<DateTime, OhlcDataPoint, HlcIndicatorInPoints>
    {
        private static readonly HlcIndicatorExtractor instance = new HlcIndicatorExtractor();


        private HlcIndicatorExtractor()
        {
        }


        public static HlcIndicatorExtractor Instance => instance;


        public HlcIndicatorInPoints CreateInPoints(int length)
        {
            return new HlcIndicatorInPoints(new double[length], new double[length], new double[length]);
        }

        public HlcIndicatorInPoints GetInPointList(ICollection<OhlcDataPoint> parentPoints)
        {
            // Each array comes from a separate pass over the collection, so slot i lines up across
            // the three arrays only if the order is the same on every pass.
            return new HlcIndicatorInPoints(parentPoints.Select(p => p.High).ToArray(),
                parentPoints.Select(p => p.Low).ToArray(),
                parentPoints.Select(p => p.Close).ToArray());
        }

        /// <summary>
        /// All three arrays are written at the same index so the columns stay aligned. The index
        /// must be below their length.
        /// </summary>
        public void UpdateInPoint(HlcIndicatorInPoints inPoints, int inPointsIndex, OhlcDataPoint parentPoint)
        {
            inPoints.High[inPointsIndex] = parentPoint.High;
            inPoints.Low[inPointsIndex] = parentPoint.Low;
            inPoints.Close[inPointsIndex] = parentPoint.Close;
        }
    }
}
