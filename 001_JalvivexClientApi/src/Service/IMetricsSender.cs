namespace Jalvivex.ClientApi.Service
{
    // ReSharper disable once InconsistentNaming
    public interface IMetricsSender
    {
        /// <summary>
        /// Sends one named metric value.
        /// </summary>
        void SendMetric(string metricName, double metricValue);
    }
}
