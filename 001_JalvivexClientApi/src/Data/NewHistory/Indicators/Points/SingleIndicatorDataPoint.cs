/*
 * Immutable x-value pair that serves as both an IXyDataPoint and an IIndicatorDataPoint, because Y
 * and Indicator return the same double.
 */
using System;

using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Points
{
    public struct SingleIndicatorDataPoint<TX> : IXyDataPoint<TX, Double>, IIndicatorDataPoint<TX, Double> where TX : IComparable
    {
        private readonly TX x;
        private readonly Double indicator;

        public SingleIndicatorDataPoint(TX x, Double indicator)
        {
            this.x = x;
            this.indicator = indicator;
        }

        /// <summary>
        /// Keeps only X and Indicator of the source: from a StochIndicatorDataPoint that is SlowK,
        /// and from a MacdIndicatorDataPoint it is the main line, so the other values are dropped.
        /// </summary>
        public SingleIndicatorDataPoint(IIndicatorDataPoint<TX, Double> indicatorDataPoint)
            : this(indicatorDataPoint.X, indicatorDataPoint.Indicator)
        {
        }

        public TX X { get { return x; } }

        public Double Indicator { get { return indicator; } }

        public Double Y { get { return indicator; } }

        public override string ToString()
        {
            return string.Format("( {0} ; {1} )", X, Indicator);
        }
    }
}
