/*
 * Holds metric name constants; CreatedOrdersCount also serves as the prefix of the dotted per-way,
 * per-status order metric names.
 */
namespace Jalvivex.ClientApi.Service
{
    public class MetricNames
    {
        public const string AlertsCount = "AlertsCount";
        public const string CpuLoad = "CpuLoad";
        public const string WindowsCount = "WindowsCount";
        public const string CreatedOrdersCount = "CreatedOrdersCount";
        public const string DataLatency = "DataLatency";
        public const string DataMessagesCount = "DataMessagesCount";
    }
}
