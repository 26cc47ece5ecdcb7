using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider.Request;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    /// <summary>
    /// Opaque backend data access layer for history data access. This interface abstracts away
    /// real ipc uplink/downlink communication with the real system's ticker data provider services.
    /// </summary>
    /// <typeparam name="TX">Domain type of the data points</typeparam>
    /// <typeparam name="TDataPoint">Type of the data point objects provided by this uplink implementation</typeparam>
    public interface IHistoryDataUplink<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
    {
        /// <summary>
        /// Sends a history data request on this channel.
        /// </summary>
        /// <param name="dataRequest">Request to initialize</param>
        void SendRequest(DataRequest<TX, TDataPoint> dataRequest);
        /// <summary>
        /// Event that is fired in case of finished request info merge. (Even timeouted ones)
        /// </summary>
        event EventHandler<RequestResultArgs<TX, TDataPoint>> RequestSatisfied;
    }
}
