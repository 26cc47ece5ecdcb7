using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Service
{
    public partial class DataLatencyMetricSender
    {
        /// <summary>
        /// Sends how many milliseconds the message's exchange time lags the market's current time,
        /// as DataLatency.{message type}. Nothing is sent for a market with no known time zone or a
        /// message without a time.
        /// </summary>
        private void SendDataLatencyMetric(IExchangeTimestamped message)
        {
            var marketNow = marketTimeService.FindLocalTime(message.Market);
            var exchangeTime = marketNow == null ? null : message.GetExchangeTimestamp(marketTimeService);
            if (exchangeTime == null)
            {
                return;
            }
            metricsSender.SendMetric(MetricNames.DataLatency + "." + message.GetType().Name, (marketNow.Value - exchangeTime.Value).TotalMilliseconds);
        }
    }
}
