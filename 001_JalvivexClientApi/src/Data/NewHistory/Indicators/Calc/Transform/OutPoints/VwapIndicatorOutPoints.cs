/*
 * Holds three parallel output arrays of a calculation: the indicator line and the upper and lower
 * standard-deviation bands. Each array is reachable through a typed property and by name through
 * the lookup given to the base class.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints
{
    public class VwapIndicatorOutPoints : AbstractIndicatorOutPoints
    {
        private readonly double[] indicator;
        private readonly double[] upperStandardDeviations;
        private readonly double[] lowerStandardDeviations;

        /// <summary>
        /// The array references are registered in the base lookup under the keys "indicator",
        /// "upperStandardDeviations" and "lowerStandardDeviations", and the same references are
        /// kept in the fields.
        /// </summary>
        public VwapIndicatorOutPoints(double[] indicator, double[] upperStandardDeviations,
            double[] lowerStandardDeviations)
            : base(new LookupArrayList
            {
                { "indicator", indicator },
                { "upperStandardDeviations", upperStandardDeviations },
                { "lowerStandardDeviations", lowerStandardDeviations }
            })
        {
            this.indicator = indicator;
            this.upperStandardDeviations = upperStandardDeviations;
            this.lowerStandardDeviations = lowerStandardDeviations;
        }


        public double[] Indicator => indicator;
        public double[] UpperStandardDeviations => upperStandardDeviations;
        public double[] LowerStandardDeviations => lowerStandardDeviations;
    }
}
