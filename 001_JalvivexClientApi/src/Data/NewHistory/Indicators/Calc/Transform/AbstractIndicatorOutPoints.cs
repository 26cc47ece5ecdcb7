/*
 * Base for indicator output arrays that also records how many leading slots hold no result and how
 * many hold computed values. The counts are set once through SetActual; reading either count
 * before that, or calling SetActual a second time, throws InvalidOperationException.
 */
using System;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform {
    public abstract class AbstractIndicatorOutPoints : AbstractIndicatorInOutPoints {

        private bool actualInitialized;
        private int validPoints;
        private int invalidPoints;

        protected AbstractIndicatorOutPoints(LookupArrayList points) : base(points) { }

        /// <summary>
        /// IndicatorDataProvider calls this once on each freshly created instance, e.g. 7 valid and
        /// 13 invalid for a 20-slot range.
        /// </summary>
        public void SetActual(int validPoints, int invalidPoints) {
            EnsureActualNotInitialized();
            actualInitialized = true;
            this.validPoints = validPoints;
            this.invalidPoints = invalidPoints;
        }

        private void EnsureActualInitialized() {
            if (!actualInitialized) {
                throw new InvalidOperationException("Call SetActual() first!");
            }
        }

        private void EnsureActualNotInitialized() {
            if (actualInitialized) {
                throw new InvalidOperationException("SetActual cannot be called multiple times.");
            }
        }

        public int ValidPoints {
            get {
                EnsureActualInitialized();
                return validPoints;
            }
        }

        public int InvalidPoints {
            get {
                EnsureActualInitialized();
                return invalidPoints;
            }
        }
    }
}
