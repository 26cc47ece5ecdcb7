using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.History
{
    /// <summary>
    /// Settings to configure an aggregate chart based data provider.
    /// </summary>
    public interface IAggregatedChartDataProviderSettings : IDataProviderSettings
    {
        /// <summary>
        /// Aggregation interval to query
        /// </summary>
        ChartIntervals Interval { get; }
    }
}
