/*
 * Output holder for two parallel double arrays, registered with the base under the keys slowK and
 * slowD; the properties return the arrays passed in, not copies.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.OutPoints {
    public class StochIndicatorOutPoints : AbstractIndicatorOutPoints {
        private readonly double[] slowK;
        private readonly double[] slowD;

        public StochIndicatorOutPoints(double[] slowK, double[] slowD) : base(
            new LookupArrayList { {"slowK", slowK}, {"slowD", slowD} }
        ) {
            this.slowK = slowK;
            this.slowD = slowD;
        }

        public double[] SlowK => slowK;

        public double[] SlowD => slowD;
    }
}
