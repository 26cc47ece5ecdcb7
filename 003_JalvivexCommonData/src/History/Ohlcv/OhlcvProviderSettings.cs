/*
 * Immutable key that describes an OHLCV data provider by ticker and chart interval, and satisfies
 * both the ticker and the aggregated-chart settings interfaces.
 */
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History.Ohlcv
{
    public struct OhlcvProviderSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings
    {
        private readonly string ticker;
        private readonly ChartIntervals interval;

        public OhlcvProviderSettings(string ticker, ChartIntervals interval)
        {
            this.ticker = ticker;
            this.interval = interval;
        }

        public string Ticker
        {
            get
            {
                return ticker;
            }
        }

        public ChartIntervals Interval
        {
            get
            {
                return interval;
            }
        }

        public override string ToString()
        {
            // The doubled braces are literal, so ticker XYZ with interval Min5 gives {Ohlcv XYZ ~
            // Min5}.
            return string.Format("{{Ohlcv {0} ~ {1}}}", ticker, interval);
        }
    }
}
