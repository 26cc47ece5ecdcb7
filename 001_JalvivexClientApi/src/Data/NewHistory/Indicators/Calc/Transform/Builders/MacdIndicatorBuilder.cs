/*
 * Turns the three parallel MACD result arrays (indicator, signal and histogram) into MACD data
 * points that take their X values from the parent single-value points. CreateOutPoints allocates
 * three empty arrays of equal length to be filled. BuildDataPointList pairs each valid result with
 * a parent point after skipping the leading invalid parents. BuildDataPoint builds one point for a
 * single parent from the last valid result. A private constructor leaves Instance as the only way
 * to get the builder, so all callers of the same TX share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.Builders
{
    public class MacdIndicatorBuilder<TX> : IIndicatorDataPointBuilder<TX, MacdIndicatorDataPoint<TX>,
        SingleIndicatorDataPoint<TX>, MacdIndicatorOutPoints> where TX : IComparable
    {
        private static readonly MacdIndicatorBuilder<TX> instance = new MacdIndicatorBuilder<TX>();


        private MacdIndicatorBuilder()
        {
        }


        public static MacdIndicatorBuilder<TX> Instance => instance;


        public MacdIndicatorOutPoints CreateOutPoints(int length)
        {
            return new MacdIndicatorOutPoints(new double[length], new double[length], new double[length]);
        }

        /// <summary>
        /// Because the method is an iterator, nothing runs, not even the reads of ValidPoints and
        /// InvalidPoints, until the result is enumerated. Changes made to outPoints before then are
        /// therefore seen.
        /// </summary>
        public IEnumerable<MacdIndicatorDataPoint<TX>> BuildDataPointList(ICollection<SingleIndicatorDataPoint<TX>>
            parentPoints, MacdIndicatorOutPoints outPoints)
        {
            // Only the first ValidPoints entries of each array hold results, so any slots after
            // them are ignored.
            IEnumerable<double> indicators = outPoints.Indicator.Take(outPoints.ValidPoints);
            IEnumerable<double> signals = outPoints.Signal.Take(outPoints.ValidPoints);
            IEnumerable<double> histogram = outPoints.Hist.Take(outPoints.ValidPoints);

            // Skipping InvalidPoints parents lines up the first result with its parent. For
            // example, with 10 parents, 3 invalid and 7 valid, parents 3 to 9 get results 0 to 6.
            using (IEnumerator<SingleIndicatorDataPoint<TX>> enumeratorParentPoints
                = parentPoints.Skip(outPoints.InvalidPoints).GetEnumerator())
            using (IEnumerator<double> enumeratorIndicators = indicators.GetEnumerator())
            using (IEnumerator<double> enumeratorSignals = signals.GetEnumerator())
            using (IEnumerator<double> enumeratorHistogram = histogram.GetEnumerator())
            {
                // The loop stops as soon as any sequence runs out, so counts that don't match give
                // the shorter length instead of an exception.
                while (enumeratorParentPoints.MoveNext() &&
                       enumeratorIndicators.MoveNext() &&
                       enumeratorSignals.MoveNext() &&
                       enumeratorHistogram.MoveNext())
                {
                    yield return new MacdIndicatorDataPoint<TX>(enumeratorParentPoints.Current.X,
                        enumeratorIndicators.Current, enumeratorSignals.Current, enumeratorHistogram.Current);
                }
            }
        }

        public MacdIndicatorDataPoint<TX>? BuildDataPoint(SingleIndicatorDataPoint<TX> parentPoint,
            MacdIndicatorOutPoints outPoints)
        {
            // With zero valid points this is -1, but the check below returns null before the index
            // is used.
            int lastIndex = outPoints.ValidPoints - 1;

            // This reads the last valid slot rather than the last array slot. For example, with
            // ValidPoints 4 in arrays of length 6, it reads index 3.
            return outPoints.ValidPoints != 0 ? new MacdIndicatorDataPoint<TX>(
                parentPoint.X,
                outPoints.Indicator[lastIndex],
                outPoints.Signal[lastIndex],
                outPoints.Hist[lastIndex]) : (MacdIndicatorDataPoint<TX>?) null;
        }
    }
}
