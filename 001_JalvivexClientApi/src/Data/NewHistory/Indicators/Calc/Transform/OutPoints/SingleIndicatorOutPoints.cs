/*
 * Output holder for one double array, registered with the base under the key indicator and
 * returned as passed in, without copying.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints {
    public class SingleIndicatorOutPoints : AbstractIndicatorOutPoints {
        private readonly double[] indicator;

        public SingleIndicatorOutPoints(double[] indicator) : base(
            new LookupArrayList { { "indicator", indicator } }
        ) {
            this.indicator = indicator;
        }

        public double[] Indicator => indicator;
    }
}
