/*
 * Counts order creation as metrics with value 1 each, named by how the order was produced and
 * whether it was confirmed.
 */
namespace Jalvivex.ClientApi.Service
{
    public class SendOrderMetricsSender
    {
        public enum OrderProducingWay
        {
            None,
            ChartPanel,
            ChartDragged,
            Level2,
            Hotkey
        }

        private readonly IMetricsSender _metricsSender;

        public SendOrderMetricsSender(IMetricsSender metricsSender)
        {
            _metricsSender = metricsSender;
        }

        public void SendMetric(OrderProducingWay way, bool isConfirmed)
        {
            var status = isConfirmed ? "Confirmed" : "Cancelled";
            // For way Hotkey and isConfirmed false, the metric name is
            // CreatedOrdersCount.Hotkey.Cancelled.
            _metricsSender.SendMetric($"{MetricNames.CreatedOrdersCount}.{way}.{status}", 1);
        }
    }
}
