/*
 * Output holder for three parallel double arrays, registered with the base under the keys
 * indicator, signal and hist; the properties return the arrays passed in, not copies.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints {
    public class MacdIndicatorOutPoints : AbstractIndicatorOutPoints {
        private readonly double[] indicator;
        private readonly double[] signal;
        private readonly double[] hist;

        public MacdIndicatorOutPoints(double[] indicator, double[] signal, double[] hist) : base(
            new LookupArrayList { {"indicator", indicator}, {"signal", signal}, {"hist", hist} }
        ) {
            this.indicator = indicator;
            this.signal = signal;
            this.hist = hist;
        }

        public double[] Indicator => indicator;

        public double[] Signal => signal;

        public double[] Hist => hist;
    }
}
