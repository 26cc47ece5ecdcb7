/*
 * Holds parallel high and low arrays as the input of an indicator calculation. The arrays are
 * reachable through typed properties and, under the names "high" and "low", through the lookup
 * given to the base class. Copy moves a block of slots into another object of this type.
 */
using System;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints
{
    public class HlIndicatorInPoints : AbstractIndicatorInPoints
    {
        private readonly double[] high;
        private readonly double[] low;

        /// <summary>
        /// The same array references go to the base lookup and to the fields.
        /// </summary>
        public HlIndicatorInPoints(double[] high, double[] low)
            : base(new LookupArrayList
            {
                { "high", high },
                { "low", low }
            })
        {
            this.high = high;
            this.low = low;
        }


        public double[] High => high;
        public double[] Low => low;

        /// <summary>
        /// The target must be another instance of this class, or the cast throws. The range has to
        /// fit both arrays, or Array.Copy throws.
        /// </summary>
        public override void Copy(int fromIndex, AbstractIndicatorInPoints destInPoints, int destIndex, int length)
        {
            Array.Copy(high, fromIndex, ((HlIndicatorInPoints) destInPoints).high, destIndex, length);
            Array.Copy(low, fromIndex, ((HlIndicatorInPoints) destInPoints).low, destIndex, length);
        }
    }
}
