using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic.Points;

namespace Jalvivex.Common.Data.Generic.Provider.Request
{
    /// <summary>
    /// Generic request result interface for both history and subscription requests
    /// </summary>
    /// <typeparam name="TX">Domain type of the data points</typeparam>
    public interface IDataResult<out TX> where TX : IComparable
    {
        /// <summary>
        /// Data points of the result
        /// </summary>
        IEnumerable<IDataPoint<TX>> DataPoints { get; }
        /// <summary>
        /// Data result type
        /// </summary>
        DataResultType ResultType { get; }

    }

    /// <inheritdoc />
    /// <summary>
    /// Generic request result interface that explicitly specifies type of the data objects in the resultset
    /// </summary>
    /// <typeparam name="TX">Domain type of the data points</typeparam>
    /// <typeparam name="TDataPoint">Data point type</typeparam>
    public interface IDataResult<out TX, out TDataPoint> : IDataResult<TX> where TX : IComparable where TDataPoint : IDataPoint<TX>
    {
        /// <summary>
        /// Datapoint collection
        /// </summary>
        IEnumerable<TDataPoint> Data { get; }
    }
}
