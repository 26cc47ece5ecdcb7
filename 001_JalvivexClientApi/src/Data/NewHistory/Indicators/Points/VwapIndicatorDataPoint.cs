/*
 * Immutable point holding the main value and an upper and a lower value for one DateTime. Through
 * IIndicatorDataPoint only Indicator is seen, so the SingleIndicatorDataPoint copy constructor
 * drops both bounds.
 */
using System;

using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Points
{
    public struct VwapIndicatorDataPoint : IIndicatorDataPoint<DateTime, Double> 
    {
        private readonly DateTime x;
        private readonly Double indicator;
        private readonly Double upperStandardDeviations;
        private readonly Double lowerStandardDeviations;

        public VwapIndicatorDataPoint(DateTime x, Double indicator, Double upperStandardDeviations, Double lowerStandardDeviations)
        { 
            this.x = x;
            this.indicator = indicator;
            this.upperStandardDeviations = upperStandardDeviations;
            this.lowerStandardDeviations = lowerStandardDeviations;
        }

        public DateTime X { get { return x; } }

        public Double Indicator { get { return indicator; } }
        public Double UpperStandardDeviations { get { return upperStandardDeviations; } }
        public Double LowerStandardDeviations { get { return lowerStandardDeviations; } }

        public override string ToString()
        {
            // For values 10, 12 and 8 this gives "( x ; 10 , 12 , 8 )", with the date and the
            // numbers formatted in the current culture.
            return string.Format("( {0} ; {1} , {2} , {3} )", X, indicator, upperStandardDeviations, lowerStandardDeviations);
        }
    }
}
