/*
 * Copies open, high, low, close, volume and the point time into six parallel double arrays for an
 * indicator calculation. The time is turned into an OLE Automation date so that it can be stored
 * as a double beside the prices. GetInPointList fills the arrays from a whole collection,
 * CreateInPoints allocates empty ones and UpdateInPoint rewrites one slot of all six. The private
 * constructor leaves Instance as the only shared object.
 */
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.Common.Data.History.Ohlcv;

using System;
using System.Collections.Generic;
using System.Linq;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors
{
    public class OhlcvIndicatorExtractor : IIndicatorParentDataPointExtractor<DateTime, OhlcvDataPoint,
        OhlcvIndicatorInPoints>
    {
        private static readonly OhlcvIndicatorExtractor instance = new OhlcvIndicatorExtractor();


        private OhlcvIndicatorExtractor()
        {
        }


        public static OhlcvIndicatorExtractor Instance => instance;

        public OhlcvIndicatorInPoints CreateInPoints(int length)
        {
            // The sixth array is the date column and is allocated at the same length as the price
            // columns.
            return new OhlcvIndicatorInPoints(new double[length], new double[length], new double[length],
                new double[length], new double[length], new double[length]);
        }

        public OhlcvIndicatorInPoints GetInPointList(ICollection<OhlcvDataPoint> parentPoints)
        {
            // Six separate passes over the collection build the columns, so index i matches across
            // them only if each pass sees the same order.
            return new OhlcvIndicatorInPoints(parentPoints.Select(p => p.Open).ToArray(),
                parentPoints.Select(p => p.High).ToArray(),
                parentPoints.Select(p => p.Low).ToArray(),
                parentPoints.Select(p => p.Close).ToArray(),
                parentPoints.Select(p => p.Volume).ToArray(),
                parentPoints.Select(p => p.X.ToOADate()).ToArray());
        }

        public void UpdateInPoint(OhlcvIndicatorInPoints inPoints, int inPointsIndex, OhlcvDataPoint parentPoint)
        {
            inPoints.Open[inPointsIndex] = parentPoint.Open;
            inPoints.High[inPointsIndex] = parentPoint.High;
            inPoints.Low[inPointsIndex] = parentPoint.Low;
            inPoints.Close[inPointsIndex] = parentPoint.Close;
            inPoints.Volume[inPointsIndex] = parentPoint.Volume;
            // The date is converted the same way as in GetInPointList, so updated slots match the
            // slots built in bulk.
            inPoints.OleDateTime[inPointsIndex] = parentPoint.X.ToOADate();
        }
    }
}
