/*
 * Holds six parallel arrays as the input of an indicator calculation: open, high, low, close,
 * volume and the time as an OLE Automation date. The arrays are reachable through typed properties
 * and by name through the lookup given to the base class. Copy moves the same block of slots from
 * every array into another object of this type, so the columns stay aligned.
 */
using System;


namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform.InPoints
{
    public class OhlcvIndicatorInPoints : AbstractIndicatorInPoints
    {
        private readonly double[] open;
        private readonly double[] high;
        private readonly double[] low;
        private readonly double[] close;
        private readonly double[] volume;
        /// <summary>
        /// Holds times as OLE Automation dates, stored as doubles so they sit beside the prices.
        /// </summary>
        private readonly double[] oleDateTime;

        /// <summary>
        /// Each array reference goes both to the base lookup and to its field. The date column is
        /// registered under the key "dateTime", not "oleDateTime", so lookups by name have to use
        /// that key.
        /// </summary>
        public OhlcvIndicatorInPoints(double[] open, double[] high, double[] low, double[] close, double[] volume,
            double[] oleDateTime)
            : base(new LookupArrayList
            {
                { "open", open },
                { "high", high },
                { "low", low },
                { "close", close },
                { "volume", volume },
                { "dateTime", oleDateTime }
            })
        {
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
            this.volume = volume;
            this.oleDateTime = oleDateTime;
        }


        public double[] Open => open;
        public double[] High => high;
        public double[] Low => low;
        public double[] Close => close;
        public double[] Volume => volume;
        public double[] OleDateTime => oleDateTime;

        /// <summary>
        /// The target must be an instance of this class, or the cast throws. The range has to fit
        /// both sides in every array, or Array.Copy throws.
        /// </summary>
        public override void Copy(int fromIndex, AbstractIndicatorInPoints destInPoints, int destIndex, int length)
        {
            Array.Copy(open, fromIndex, ((OhlcvIndicatorInPoints) destInPoints).open, destIndex, length);
            Array.Copy(high, fromIndex, ((OhlcvIndicatorInPoints) destInPoints).high, destIndex, length);
            Array.Copy(low, fromIndex, ((OhlcvIndicatorInPoints) destInPoints).low, destIndex, length);
            Array.Copy(close, fromIndex, ((OhlcvIndicatorInPoints) destInPoints).close, destIndex, length);
            Array.Copy(volume, fromIndex, ((OhlcvIndicatorInPoints) destInPoints).volume, destIndex, length);
            Array.Copy(oleDateTime, fromIndex, ((OhlcvIndicatorInPoints) destInPoints).oleDateTime, destIndex, length);
        }
    }
}
