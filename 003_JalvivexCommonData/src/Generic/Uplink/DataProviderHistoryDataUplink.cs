/*
 * Serves history requests by asking a data provider for the missing range and reporting how the
 * task ended through the timeout-guarded event. SendRequest starts the provider task, stores it
 * under the request id, attaches a continuation and then arms the base timeout. Whichever of
 * completion or timeout reaches OnRequestSatisfied first removes the entry and raises the event.
 * The later one finds no entry and is dropped, so each request is reported at most once.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Common.Threading.Timeouts;
using Jalvivex.Common.Utils.LazyCreation;

namespace Jalvivex.Common.Data.Generic.Uplink
{
    public class DataProviderHistoryDataUplink<TX, TDataPoint, TDataProvider, TSettings> : AbstractHistoryDataUplinkWithRequestTimeouts<TX, TDataPoint>
        where TX : IComparable
        where TDataPoint : IDataPoint<TX>
        where TDataProvider : IDataProvider<TX, TDataPoint>
        where TSettings : IDataProviderSettings
    {
        /// <summary>
        /// 120 * 1000 ms = two minutes, the timeout used for every request of this uplink.
        /// </summary>
        private const int DefaultRequestTimeoutMs = 120 * 1000;
        private readonly IComponentCreator<TDataProvider> dataProvider;

        /// <summary>
        /// Tasks still in flight, keyed by request id. An entry here means its request has not been
        /// reported yet.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancelableTask<IDataResult<TX, TDataPoint>>> requestHash
            = new ConcurrentDictionary<Guid, CancelableTask<IDataResult<TX, TDataPoint>>>();

        protected DataProviderHistoryDataUplink(IComponentCreator<TDataProvider> dataProvider, ITimeoutProvider timeoutProvider)
            : base(timeoutProvider, TimeSpan.FromMilliseconds(DefaultRequestTimeoutMs))
        {
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Resolves the provider through the history manager from its settings, on first request.
        /// </summary>
        public DataProviderHistoryDataUplink(TSettings dataProviderSettings, IHistoryDataManager historyDataManager, ITimeoutProvider timeoutProvider)
            : this(new LazyCreator<TDataProvider>(() => historyDataManager.GetProvider<TDataProvider>(dataProviderSettings)), timeoutProvider)
        {
        }

        public DataProviderHistoryDataUplink(TDataProvider dataProvider, ITimeoutProvider timeoutProvider)
            : this(new ComponentContainer<TDataProvider>(dataProvider), timeoutProvider)
        {
        }
        
        public override void SendRequest(DataRequest<TX, TDataPoint> dataRequest)
        {
            CancelableTask<IDataResult<TX, TDataPoint>> getDataTask = dataProvider.Component.GetData(dataRequest.MissingStart, dataRequest.MissingEnd);
            // Ids must be unique among requests still in flight; a repeated id throws here, after
            // the provider task has started.
            if (!requestHash.TryAdd(dataRequest.RequestId, getDataTask))
                throw new InvalidOperationException("Can't cache data task");
            // If the task finishes before base.SendRequest arms the timer, its result is still
            // reported, because the entry already exists. The timer that fires later then finds no
            // entry and is ignored.
            getDataTask.Task.ContinueWith(t => RetrieveResults(dataRequest.RequestId, t));
            base.SendRequest(dataRequest);
        }

        private bool RetrieveResults(Guid requestId, Task<IDataResult<TX, TDataPoint>> task)
        {
            // A canceled task maps to Timeout and a faulted one to Error; neither supplies points.
            if (task.Status != TaskStatus.RanToCompletion)
            {
                OnRequestSatisfied(requestId,
                    task.Status == TaskStatus.Canceled ? DataResultType.Timeout : DataResultType.Error, null);
                return false;
            }
            // The points are copied to an array only when a subscriber calls the getter; null data
            // yields a null array.
            OnRequestSatisfied(requestId, task.Result.ResultType,
                () => task.Result.Data == null ? null : task.Result.Data.ToArray());
            return true;
        }

        protected override void OnRequestSatisfied(Guid id, DataResultType resultType, Func<TDataPoint[]> getPoints)
        {
            CancelableTask<IDataResult<TX, TDataPoint>> removedTask;
            // A missing entry means this id was already reported, so the duplicate is dropped
            // without raising the event.
            if (!requestHash.TryRemove(id, out removedTask))
                return;
            // Only a timeout cancels the provider task; results that come from the task itself
            // mean it has already ended.
            if (resultType == DataResultType.Timeout)
                removedTask.Cancel();
            base.OnRequestSatisfied(id, resultType, getPoints);
        }

        protected override void GotRequestResultSubscriber()
        {
            // do nothing
        }

        protected override void LostRequestResultSubscriber()
        {
            // do nothing
        }
    }
}
