/*
 * Holds back a forwarded history result until the ticker's level-1 lot-size task has finished.
 * GetData takes the parent task for the range, routes it through WaitL1Quote and only then hands
 * it to the base converting step, so conversion never sees a result that has not passed this gate.
 * WaitL1Quote races the data task against the cache container's LotSizeTask. A Success result
 * waits for the lot size, while other result types pass straight through. A data or lot-size task
 * that did not run to completion ends the request with an OperationCanceledException. One cache
 * container is built per provider from the ticker and is shared with subclasses.
 */
namespace Jalvivex.ClientApi.Data.NewHistory.L1Q
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Jalvivex.Common.Data.Generic;
    using Jalvivex.Common.Data.Generic.Points;
    using Jalvivex.Common.Data.Generic.Provider;
    using Jalvivex.Common.Data.Generic.Provider.Request;
    using Jalvivex.Common.Data.History;
    using Jalvivex.Common.Threading.Tasks;
    using Jalvivex.Common.Utils.Environment;

    /// <summary>
    /// Forwards parent history data but, for a Success result, does not complete until the
    /// level-1 lot size for the ticker is known.
    /// </summary>
    public abstract class Level1QuoteForwardingDataProvider<TDataPoint, TParentDataPoint, TParentDataProvider, TParentDataProviderSettings, TSettings>
            : HistoryForwardingDataProvider<TDataPoint, TParentDataPoint, TParentDataProvider, TParentDataProviderSettings, TSettings>
        where TDataPoint : struct, IDataPoint<DateTime>
        where TParentDataPoint : struct, IDataPoint<DateTime>
        where TParentDataProvider : IHistoryDataProvider<DateTime, TParentDataPoint, TParentDataProviderSettings>
        where TParentDataProviderSettings : IDataProviderSettings
        where TSettings : IDataProviderSettings, ITickerDataProviderSettings
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Built in both constructors from settings.Ticker and the level-1 push provider; its
        /// LotSizeTask is what Success results wait on.
        /// </summary>
        private readonly Level1CacheContainer level1Cache;

        protected Level1QuoteForwardingDataProvider(TSettings settings,
                                                    TParentDataProviderSettings parentProviderSettings,
                                                    IHistoryDataManager historyDataManager,
                                                    ILevel1PushProvider level1PushProvider)
            : base(settings, parentProviderSettings, historyDataManager)
        {
            this.level1Cache = new Level1CacheContainer(settings.Ticker, level1PushProvider);
        }

        protected Level1QuoteForwardingDataProvider(TSettings settings, TParentDataProvider parentDataProvider, ILevel1PushProvider level1PushProvider)
            : base(settings, parentDataProvider)
        {
            this.level1Cache = new Level1CacheContainer(settings.Ticker, level1PushProvider);
        }

        public override CancelableTask<IDataResult<DateTime, TDataPoint>> GetData(DateTime from, DateTime to)
        {
            // WaitL1Quote returns a task, so this continuation yields a task of a task. Unwrap
            // flattens it, so conversion starts only when WaitL1Quote's inner task finishes rather
            // than when it is merely created.
            var watchedTask = this.GetParentTask(from, to).ContinueWith<Task<IDataResult<DateTime, TParentDataPoint>>>(this.WaitL1Quote);
            return this.GetConvertingTask(watchedTask.Unwrap());
        }

        private Task<IDataResult<DateTime, TParentDataPoint>> WaitL1Quote(Task<IDataResult<DateTime, TParentDataPoint>> dataTask, CancellationToken ct)
        {
            // Read once so that the race and both branches check the same task instance.
            var cacheTask = this.level1Cache.LotSizeTask;
            return Task.Factory.ContinueWhenAny(
                                    new Task[] { dataTask, cacheTask },
                                    firstCompletedTask =>
                                        {
                                            // The data task finished first. A faulted or cancelled
                                            // data task is reported as cancellation rather than
                                            // having its result read, which would throw.
                                            if (firstCompletedTask == dataTask)
                                            {
                                                if (dataTask.Status != TaskStatus.RanToCompletion)
                                                {
                                                    throw new OperationCanceledException("Data task didn't finish.", ct);
                                                }

                                                // Only Success waits for the lot size. Any other
                                                // result type is returned as is, without waiting for
                                                // level-1 data.
                                                switch (dataTask.Result.ResultType)
                                                {
                                                    case DataResultType.Success:
                                                        // The start tick lets the continuation log how long
                                                        // the lot size took to arrive after the data was
                                                        // ready.
                                                        int start = Environment.TickCount;
                                                        return cacheTask.ContinueWith(unused =>
                                                        {
                                                            int delta = OperatingSystemEnvironment.GetTickCount32Past(start);
                                                            logger.Debug("Cache delay {0} ms", delta);
                                                            // The continuation runs however the lot-size task
                                                            // ended, so its status must be checked. A faulted or
                                                            // cancelled lookup fails the whole request instead
                                                            // of returning the data.
                                                            if (cacheTask.Status != TaskStatus.RanToCompletion)
                                                            {
                                                                throw new OperationCanceledException("L1Q task didn't finish.", ct);
                                                            }

                                                            return dataTask.Result;
                                                        }, ct);

                                                    default:
                                                        return dataTask;
                                                }
                                            }

                                            // The lot-size task finished first, so this waits for
                                            // the data and then applies the same rules. A Success
                                            // result still fails if the lot-size task ended
                                            // faulted or cancelled, while other result types are
                                            // returned regardless of the lot-size outcome.
                                            return dataTask.ContinueWith(
                                                unused =>
                                                    {
                                                        if (dataTask.Status != TaskStatus.RanToCompletion)
                                                        {
                                                            throw new OperationCanceledException("Data task didn't finish.", ct);
                                                        }

                                                        switch (dataTask.Result.ResultType)
                                                        {
                                                            case DataResultType.Success:
                                                                {
                                                                    if (cacheTask.Status != TaskStatus.RanToCompletion)
                                                                    {
                                                                        throw new OperationCanceledException("L1Q task didn't finish.", ct);
                                                                    }
                                                                }

                                                                break;

                                                            default:
                                                                break;
                                                        }

                                                        return dataTask.Result;
                                                    },
                                                ct);
                                        },
                                    ct).Unwrap();
        }

        /// <summary>
        /// Gives subclasses the same container whose lot-size task gates GetData.
        /// </summary>
        protected Level1CacheContainer Level1Cache
        {
            get { return this.level1Cache; }
        }
    }
}
