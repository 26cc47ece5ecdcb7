/*
 * Immutable open/high/low/close bar keyed by a DateTime. It is built from raw values, or by
 * copying another OHLC point or an OhlcvDataPoint, optionally with every price scaled by a
 * multiplier. The volume of an OhlcvDataPoint source is dropped. Generic XY consumers read the
 * close price as Y.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.History.Ohlcv;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlc
{
    public struct OhlcDataPoint : IOhlcDataPoint<DateTime, double>
    {
        private readonly DateTime x;
        private readonly double open;
        private readonly double high;
        private readonly double low;
        private readonly double close;

        public OhlcDataPoint(DateTime x, double open, double high, double low, double close)
        {
            this.x = x;
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
        }

        /// <summary>
        /// Each of the four prices is multiplied by priceMultiplier while X is kept as is; e.g.
        /// open 12.5 with multiplier 100 becomes 1250. A multiplier of 1 gives the same values as
        /// the unscaled overload.
        /// </summary>
        public OhlcDataPoint(IOhlcDataPoint<DateTime, double> ohlcvDataPoint, double priceMultiplier)
            : this(
                ohlcvDataPoint.X,
                ohlcvDataPoint.Open * priceMultiplier,
                ohlcvDataPoint.High * priceMultiplier,
                ohlcvDataPoint.Low * priceMultiplier,
                ohlcvDataPoint.Close * priceMultiplier)
        {
        }

        public OhlcDataPoint(IOhlcDataPoint<DateTime, double> ohlcvDataPoint)
            : this(
                ohlcvDataPoint.X,
                ohlcvDataPoint.Open,
                ohlcvDataPoint.High,
                ohlcvDataPoint.Low,
                ohlcvDataPoint.Close)
        {
        }

        /// <summary>
        /// Scales the prices the same way as the interface overload, but takes the concrete
        /// OhlcvDataPoint, whose volume is not carried over.
        /// </summary>
        public OhlcDataPoint(OhlcvDataPoint ohlcvDataPoint, double priceMultiplier)
            : this(
                ohlcvDataPoint.X,
                ohlcvDataPoint.Open * priceMultiplier,
                ohlcvDataPoint.High * priceMultiplier,
                ohlcvDataPoint.Low * priceMultiplier,
                ohlcvDataPoint.Close * priceMultiplier)
        {
        }

        public OhlcDataPoint(OhlcvDataPoint ohlcvDataPoint)
            : this(
                ohlcvDataPoint.X,
                ohlcvDataPoint.Open,
                ohlcvDataPoint.High,
                ohlcvDataPoint.Low,
                ohlcvDataPoint.Close)
        {
        }

        // IXyDataPoint<DateTime, double> implementation
        public DateTime X => x; 

        /// <summary>
        /// Y is the close price, so a plot that treats this as an XY point draws the closing price.
        /// </summary>
        public double Y => close; 

        // IOhlcDataPoint<DateTime,double> implementation
        public double Open => open; 

        public double High => high; 

        public double Low => low; 

        public double Close => close;

        public override string ToString()
        {
            return $"X: {x}, Open: {open}, High: {high}, Low: {low}, Close: {close}";
        }
    }
}
