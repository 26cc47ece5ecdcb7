/*
 * Immutable point holding the slow K and slow D values for one DateTime.
 */
using System;

using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Points
{
    public struct StochIndicatorDataPoint : IIndicatorDataPoint<DateTime, Double> 
    {
        private readonly DateTime x;
        private readonly Double slowK;
        private readonly Double slowD;

        public StochIndicatorDataPoint(DateTime x, Double slowK, Double slowD)
        { 
            this.x = x;
            this.slowK = slowK;
            this.slowD = slowD;
        }

        public DateTime X { get { return x; } }

        /// <summary>
        /// Explicit implementation, so Indicator is visible only through the interface. It returns
        /// SlowK, so code that reads the interface, including SingleIndicatorDataPoint's copy
        /// constructor, never sees SlowD.
        /// </summary>
        Double IIndicatorDataPoint<DateTime, Double>.Indicator { get { return slowK; } }

        public Double SlowK { get { return slowK; } }
        public Double SlowD { get { return slowD; } }

        public override string ToString()
        {
            return string.Format("( {0} ; {1} , {2} )", X, slowK, slowD);
        }
    }
}
