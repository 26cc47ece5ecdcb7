/*
 * Base for indicator input arrays that adds Copy, which IndicatorDataProvider uses to move the
 * newest inputs into its rolling cache.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform {
    public abstract class AbstractIndicatorInPoints : AbstractIndicatorInOutPoints {

        public abstract void Copy(int fromIndex, AbstractIndicatorInPoints destInPoints, int destIndex, int length);

        protected AbstractIndicatorInPoints(LookupArrayList points) : base(points) { }
    }
}
