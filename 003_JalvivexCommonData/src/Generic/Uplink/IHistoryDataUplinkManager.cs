using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    /// <summary>
    /// Opaque backend data access layer for history data access. This interface abstracts away
    /// uplink/downlink communication with the real system's ticker data history data access services.
    /// </summary>
    /// <typeparam name="TX">Domain type of the data points</typeparam>
    /// <typeparam name="TDataPoint">Type of the data point objects provided by this uplink implementation</typeparam>
    public interface IHistoryDataUplinkManager<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
    {
        /// <summary>
        /// Returns the uplink that serves history requests for one ticker at one chart interval.
        /// Each ticker and interval pair is looked up separately, so requests for another interval
        /// need their own uplink from this call.
        /// </summary>
        IHistoryDataUplink<TX, TDataPoint> GetUplink(string ticker, ChartIntervals interval);
    }
}
