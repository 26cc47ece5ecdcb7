/*
 * Holds parallel high, low and close arrays as the input of an indicator calculation. The arrays
 * are reachable through typed properties and, under the names "high", "low" and "close", through
 * the lookup given to the base class. Copy moves a block of slots from all three arrays into
 * another object of this type at once.
 */
using System;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints
{
    public class HlcIndicatorInPoints : AbstractIndicatorInPoints
    {
        private readonly double[] high;
        private readonly double[] low;
        private readonly double[] close;

        /// <summary>
        /// The same array references go to both the base lookup and the fields.
        /// </summary>
        public HlcIndicatorInPoints(double[] high, double[] low, double[] close)
            : base(new LookupArrayList
            {
                { "high", high },
                { "low", low },
                { "close", close }
            })
        {
            this.high = high;
            this.low = low;
            this.close = close;
        }


        public double[] High => high;
        public double[] Low => low;
        public double[] Close => close;

        /// <summary>
        /// The target has to be an instance of this class, or the cast throws. fromIndex plus
        /// length must fit the source, and destIndex plus length must fit the target.
        /// </summary>
        public override void Copy(int fromIndex, AbstractIndicatorInPoints destInPoints, int destIndex, int length)
        {
            Array.Copy(high, fromIndex, ((HlcIndicatorInPoints) destInPoints).high, destIndex, length);
            Array.Copy(low, fromIndex, ((HlcIndicatorInPoints) destInPoints).low, destIndex, length);
            Array.Copy(close, fromIndex, ((HlcIndicatorInPoints) destInPoints).close, destIndex, length);
        }
    }
}
