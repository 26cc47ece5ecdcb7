/*
 * Fetches daily bars for the last ten days from the history data manager and takes the close of
 * the most recent bar before today as yesterday's close. The public method returns a task that
 * completes with that price, or with null, after the OHLC request finishes. An unknown market
 * returns null at once without any request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.YesterdayClose
{
    using IDataResult = IDataResult<DateTime, OhlcDataPoint>;

    /// <summary>
    /// Service that calculates yesterday's close using the history data manager.
    /// </summary>
    public class YesterdayClosePriceService: IYesterdayClosePriceService
    {
        private readonly IHistoryDataManager historyDataManager;
        /// <summary>
        /// Overwritten on every request, so it refers to the provider for the most recent ticker
        /// asked for.
        /// </summary>
        private IOhlcDataProvider ohlcDataProvider;

        public YesterdayClosePriceService(IHistoryDataManager historyDataManager)
        {
            this.historyDataManager = historyDataManager;
        }

        /// <summary>
        /// Sometimes we are not able to calculate yesterday close from server data,
        /// in this case we fall back to calculating data from the history on client.
        /// </summary>
        public Task<double?> RequestYesterdayClosePriceAsync(string ticker)
        {
            TaskCompletionSource<double?> tcs = new TaskCompletionSource<double?>();
            MajorMarkets market = SymbolUtils.GetMarket(ticker);

            if (market == MajorMarkets.Unknown)
            {
                tcs.TrySetResult(null);

                return tcs.Task;
            }

            // The continuation runs whether the data task succeeds, fails or is cancelled; its
            // status is checked inside.
            var cancelableTask = RequestOhlcDataAsync(ticker);

            cancelableTask.Task.ContinueWith(task =>
            {
                CalculateYesterdayCloseFromOhlc(task, tcs);
            });

            return tcs.Task;
        }

        private CancelableTask<IDataResult> RequestOhlcDataAsync(string ticker)
        {
            OhlcProviderSettings ohlcSettings = 
                        new OhlcProviderSettings(ticker, ChartIntervals.Day, new TradeScheduleEventType[0], false);
            ohlcDataProvider = historyDataManager.GetProvider<IOhlcDataProvider>(ohlcSettings);
            // Going ten calendar days back reaches past weekends and short holidays, so an earlier
            // trading day usually falls within the range.
            var from = DateTime.SpecifyKind(DateTime.Today.AddDays(-10), DateTimeKind.Unspecified);
            var till = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);

            return ohlcDataProvider.GetData(from, till);
        }

        private void CalculateYesterdayCloseFromOhlc(Task<IDataResult> task, TaskCompletionSource<double?> tcs)
        {
            var history = task.Status == TaskStatus.RanToCompletion ? task.Result.Data?.ToList() : null;

            // A failed, cancelled or timed-out request, like no bars before today in the range,
            // gives null rather than a price.
            if (history == null || history.Count == 0 || history.Count == 1 && history[0].X.Date == DateTime.Today)
            {
                tcs.TrySetResult(null);
            }
            else
            {
                var lastPrint = CalculateLastPrintConsideringWeekends(history);
                // SetResult, unlike the TrySetResult calls elsewhere, throws if the task has
                // already completed.
                tcs.SetResult(lastPrint.Close);
            }
        }

        private OhlcDataPoint CalculateLastPrintConsideringWeekends(System.Collections.Generic.List<OhlcDataPoint> ohlcDataPoints)
        {
            OhlcDataPoint lastPrint;
            // If the newest bar is today's, the bar before it is used; e.g. bars for Thursday,
            // Friday and Monday, with today a Monday, give Friday's close. The caller has already
            // ruled out a single bar dated today, so index Count - 2 exists.
            var lastPoint = ohlcDataPoints.Last().X.Date;
            if (lastPoint.CompareTo(DateTime.Today) == 0)
            {
                lastPrint = ohlcDataPoints[ohlcDataPoints.Count - 2];
            }
            else
            {
                lastPrint = ohlcDataPoints.Last();
            }
            return lastPrint;
        }
    }
}
