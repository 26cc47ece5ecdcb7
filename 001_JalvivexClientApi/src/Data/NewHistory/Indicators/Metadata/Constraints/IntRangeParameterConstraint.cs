/*
 * Constraint that accepts an int inside an inclusive range and reports its bounds and default
 * through ToString for validation error messages.
 */
using System.Linq;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints {
    public class IntRangeParameterConstraint : IParameterConstraint {
        private readonly int minValue;
        private readonly int maxValue;
        private readonly int defaultValue;

        public IntRangeParameterConstraint(int minValue, int maxValue, int defaultValue) {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.defaultValue = defaultValue;
        }

        public int MinValue => minValue;
        public int MaxValue => maxValue;
        public int DefaultValue => defaultValue;

        /// <summary>
        /// Only a boxed int passes the type test, so a long or double 5 returns false even inside
        /// 0..10; both bounds are inclusive, so 0 and 10 pass.
        /// </summary>
        public bool CheckValue(object value) {
            if (!(value is int)) return false;
            int intValue = (int)value;
            return intValue >= minValue && intValue <= maxValue;
        }

        public override string ToString() {
            return string.Format("( int from {0} to {1}, default {2} )", minValue, maxValue, defaultValue);
        }
    }
}
