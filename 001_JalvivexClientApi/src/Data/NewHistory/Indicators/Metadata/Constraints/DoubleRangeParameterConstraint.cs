/*
 * Constraint that accepts a double inside an inclusive range and reports its bounds and default
 * through ToString, which appears in validation error messages.
 */
using System.Linq;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints {
    public class DoubleRangeParameterConstraint : IParameterConstraint {
        private readonly double minValue;
        private readonly double maxValue;
        private readonly double defaultValue;

        public DoubleRangeParameterConstraint(double minValue, double maxValue, double defaultValue) {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.defaultValue = defaultValue;
        }

        public double MinValue => minValue;
        public double MaxValue => maxValue;
        public double DefaultValue => defaultValue;

        /// <summary>
        /// The value must be a boxed double, so a boxed int 5 fails even inside 0..10, and NaN
        /// fails both comparisons.
        /// </summary>
        public bool CheckValue(object value) {
            if (!(value is double)) return false;
            double dValue = (double)value;
            return dValue >= minValue && dValue <= maxValue;
        }

        public override string ToString() {
            return string.Format("( double from {0} to {1}, default {2} )", minValue, maxValue, defaultValue);
        }
    }
}
