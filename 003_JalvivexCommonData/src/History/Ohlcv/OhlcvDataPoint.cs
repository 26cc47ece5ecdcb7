/*
 * Immutable open-high-low-close-volume bar keyed by time, with Y returning the close. It can be
 * built from a server BarChart or from a single MarketPrint. For a print, open, high, low and
 * close all equal the print price, and volume is the print size.
 */
using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History.Ohlcv
{
    public struct OhlcvDataPoint : IOhlcvDataPoint<DateTime, double>
    {
        private readonly DateTime x;
        private readonly double open;
        private readonly double high;
        private readonly double low;
        private readonly double close;
        private readonly double volume;

        public OhlcvDataPoint(DateTime x, double open, double high, double low, double close, double volume)
        {
            this.x = x;
            this.open = open;
            this.high = high;
            this.low = low;
            this.close = close;
            this.volume = volume;
        }

        public OhlcvDataPoint(BarChart bar) : this(bar.Time, bar.Open, bar.High, bar.Low, bar.Close, bar.Volume) { }

        public OhlcvDataPoint(MarketPrint print) : this(print, print.Time) { }

        /// <summary>
        /// Uses timeOverride instead of print.Time for X, keeping the print's price and size.
        /// </summary>
        public OhlcvDataPoint(MarketPrint print, DateTime timeOverride)
            : this(timeOverride, print.Price, print.Price, print.Price, print.Price, print.Size) { }

        public DateTime X
        {
            get { return x; }
        }

        /// <summary>
        /// Y is the close, so generic code that reads only Y sees the closing price.
        /// </summary>
        public double Y
        {
            get { return close; }
        }

        public double Open
        {
            get { return open; }
        }

        public double High
        {
            get { return high; }
        }

        public double Low
        {
            get { return low; }
        }

        public double Close
        {
            get { return close; }
        }

        public double Volume
        {
            get { return volume; }
        }
    }
}
