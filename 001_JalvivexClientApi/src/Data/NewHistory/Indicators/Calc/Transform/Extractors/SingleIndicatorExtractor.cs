/*
 * Copies the single value of indicator points into one double array, so the output of one
 * indicator can be fed into another. GetInPointList builds the array from a whole collection,
 * CreateInPoints allocates an empty one and UpdateInPoint overwrites one slot in place. The
 * private constructor leaves Instance as the only object for each TX.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Extractors
{
    public class SingleIndicatorExtractor<TX> : IIndicatorParentDataPointExtractor<TX,
        SingleIndicatorDataPoint<TX>, SingleIndicatorInPoints> where TX : IComparable
    {
        private static readonly SingleIndicatorExtractor<TX> instance = new SingleIndicatorExtractor<TX>();


        private SingleIndicatorExtractor()
        {
        }


        public static SingleIndicatorExtractor<TX> Instance => instance;


        public SingleIndicatorInPoints CreateInPoints(int length)
        {
            return new SingleIndicatorInPoints(new double[length]);
        }

        public SingleIndicatorInPoints GetInPointList(ICollection<SingleIndicatorDataPoint<TX>> parentPoints)
        {
            // The values keep the collection's enumeration order, so slot i belongs to the i-th
            // point.
            return new SingleIndicatorInPoints(parentPoints.Select(p => p.Indicator).ToArray());
        }

        /// <summary>
        /// The index must be below the array length, or the write throws.
        /// </summary>
        public void UpdateInPoint(SingleIndicatorInPoints inPoints, int inPointsIndex,
            SingleIndicatorDataPoint<TX> parentPoint)
        {
            inPoints.Indicator[inPointsIndex] = parentPoint.Indicator;
        }
    }
}
