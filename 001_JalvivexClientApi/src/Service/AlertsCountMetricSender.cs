/*
 * Reports an alerts count as one metric value under the AlertsCount name through the injected
 * metrics sender.
 */
namespace Jalvivex.ClientApi.Service
{
    public class AlertsCountMetricSender
    {
        private readonly IMetricsSender _sender;

        public AlertsCountMetricSender(IMetricsSender sender)
        {
            _sender = sender;
        }

        public void SendAlertsCountMetric(int alertsCount)
        {
            _sender.SendMetric(MetricNames.AlertsCount, alertsCount);
        }
    }
}
