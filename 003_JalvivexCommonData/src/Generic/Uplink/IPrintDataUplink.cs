using System;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    /// <summary>
    /// Printed data access layer, designed mostly for point&amp;figure graphs
    /// </summary>
    /// <typeparam name="TX">Domain type of the data points</typeparam>
    /// <typeparam name="TDataPoint">Type of the datapoints</typeparam>
    public interface IPrintDataUplink<TX, TDataPoint> where TX : IComparable where TDataPoint : IDataPoint<TX>
    {
        /// <summary>
        /// Event fired when a point in the history is updated. Also used in subscriptions
        /// </summary>
        event EventHandler<PrintPointArgs<TX, TDataPoint>> ReceivedPointUpdate;

        /// <summary>
        /// Event fired when this print has got subscribers. History period ends, starts real-time one.
        /// </summary>
        event EventHandler GotSubscribers;

        /// <summary>
        /// Event fired when this print has lost all its subscribers. Thus, this backend starts accumulating history until it has subscribers again.
        /// </summary>
        event EventHandler LostSubscribers;
    }

    /// <summary>
    /// Updated part of the print
    /// </summary>
    [Flags]
    public enum PrintDataPart
    {
        /// <summary>
        /// Nothing updated
        /// </summary>
        Nothing = 0x0,
        /// <summary>
        /// Price print updated
        /// </summary>
        Price = 0x1,
        /// <summary>
        /// Volume print updated
        /// </summary>
        Volume = 0x2,
        /// <summary>
        /// Both prices and volume updated
        /// </summary>
        Both = Price | Volume
    }
}
