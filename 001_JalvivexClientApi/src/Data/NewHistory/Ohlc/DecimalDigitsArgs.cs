/*
 * Immutable pair of decimal-digit counts, one for the X axis and one for the Y axis, fixed at
 * construction and exposed read-only.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.Ohlc
{
    public class DecimalDigitsArgs
    {
        private readonly int xDecimalDigits;
        private readonly int yDecimalDigits;

        public DecimalDigitsArgs(int xDecimalDigits, int yDecimalDigits)
        {
            this.xDecimalDigits = xDecimalDigits;
            this.yDecimalDigits = yDecimalDigits;
        }

        public int XDecimalDigits
        {
            get { return xDecimalDigits; }
        }

        public int YDecimalDigits
        {
            get { return yDecimalDigits; }
        }
    }
}
