/*
 * Holds parallel open, high, low and close arrays as the input of an indicator calculation. The
 * arrays are reachable through typed properties and, under the names "open", "high", "low" and
 * "close", through the lookup given to the base class. Copy moves the same block of slots from all
 * four arrays into another object of this type, which keeps them aligned.
 */
using System;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints
{
    public class OhlcIndicatorInPoints : AbstractIndicatorInPoints
    {
        private readonly double[] open;
        private readonly double[] high;
        private readonly double[] low;
        private readonly double[] close;

        /// <summary>
        /// Each array reference is passed both to the base lookup and to its field.
        /// </summary>
        public OhlcIndicatorInPoints(double[] open, double[] high, double[] low, double[] close)
            : base(new LookupArrayList
            {
                { "open", open },
                { "high", high },
                { "low", low },
                { "close", close }
            })
        {
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
        }


        public double[] Open => open;
        public double[] High => high;
        public double[] Low => low;
        public double[] Close => close;

        /// <summary>
        /// The target must be an instance of this class, or the cast throws. The range must fit
        /// both the source and the target arrays, or Array.Copy throws.
        /// </summary>
        public override void Copy(int fromIndex, AbstractIndicatorInPoints destInPoints, int destIndex, int length)
        {
            Array.Copy(open, fromIndex, ((OhlcIndicatorInPoints) destInPoints).open, destIndex, length);
            Array.Copy(high, fromIndex, ((OhlcIndicatorInPoints) destInPoints).high, destIndex, length);
            Array.Copy(low, fromIndex, ((OhlcIndicatorInPoints) destInPoints).low, destIndex, length);
            Array.Copy(close, fromIndex, ((OhlcIndicatorInPoints) destInPoints).close, destIndex, length);
        }
    }
}
