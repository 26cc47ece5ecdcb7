/*
 * Immutable point holding three doubles for one x: indicator, signal and hist. Through
 * IIndicatorDataPoint only the indicator value is seen, and each Macd*DataProvider picks one of
 * the three values with its selector.
 */
using System;

using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Points
{
    public struct MacdIndicatorDataPoint<TX> : IIndicatorDataPoint<TX, Double> where TX : IComparable
    {
        private readonly TX x;
        private readonly Double indicator;
        private readonly Double signal;
        private readonly Double hist;

        public MacdIndicatorDataPoint(TX x, Double indicator, Double signal, Double hist)
        {
            this.x = x;
            this.indicator = indicator;
            this.signal = signal;
            this.hist = hist;
        }

        public TX X { get { return x; } }

        public Double Indicator { get { return indicator; } }

        public Double Signal { get { return signal; } }

        public Double Hist { get { return hist; } }

        public override string ToString()
        {
            // For x 5 with 1.5, 1.2 and 0.3 this gives "( 5 ; 1.5 , 1.2 , 0.3 )", formatted in the
            // current culture.
            return string.Format("( {0} ; {1} , {2} , {3} )", X, indicator, signal, hist);
        }
    }
}
