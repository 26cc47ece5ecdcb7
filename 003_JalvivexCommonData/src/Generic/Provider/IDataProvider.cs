using System;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Subscription;
using Jalvivex.Common.Threading.Tasks;

namespace Jalvivex.Common.Data.Generic.Provider;

public interface IDataProvider<TX>
    where TX : IComparable
{
    /// <summary>
    /// XType which DataProvider works with. 
    /// </summary>
    Type XType { get; }

    /// <summary>
    /// Data point type which DataProvider works with.
    /// </summary>
    Type DataPointType { get; }

    #region IDataProvider<TX>

    /// <summary>
    /// Request points in the specified interval. 
    /// </summary>
    CancelableTask<IDataResult<TX>> GetDataPoints(
        TX from,
        TX to);

    /// <summary>
    /// Untyped point update stream; dispose the returned handle to stop updates.
    /// </summary>
    IDisposable SubscribeForPointUpdates(
        Action<IPointUpdateData<TX, IDataPoint<TX>>> pointHandler);

    /// <summary>
    /// Handler receives decimal digit counts; dispose the handle to stop.
    /// </summary>
    IDisposable GetDecimalDigits(DecimalDigitsHandler<TX> dataHandler);


    #endregion
}

public interface IDataProvider<TX, TDataPoint>
    :
        IDataProvider<TX>
    where TX : IComparable
    where TDataPoint : IDataPoint<TX>
{
    #region IDataProvider<TX>

    /// <summary>
    /// Request points in the specified interval. 
    /// </summary>
    CancelableTask<IDataResult<TX, TDataPoint>> GetData(
        TX from,
        TX to);

    IDisposable SubscribeForUpdates(
        Action<IPointUpdateData<TX, TDataPoint>> pointHandler);

    /// <exception cref="InvalidOperationException">
    /// Exception can be thrown.
    /// </exception>
    IDataSubscriptionHandle GetDataAndUpdates(
        TX snapshotFrom,
        TX snapshotTo,
        Action<IDataResult<TX, TDataPoint>> snapshotHandler,
        Action<IPointUpdateData<TX, TDataPoint>> updateHandler,
        Action cancelHandler);

    #endregion
}
