/*
 * Turns OHLCV points from a market-state-filtering OHLCV provider into OHLC points, optionally
 * repriced per lot using the lot size from the level-1 cache. The constructor builds the inner
 * provider's settings from the same ticker, interval and skipped event types. In lot-price mode,
 * decimal digits are produced by joining the base digits with the lot-size task and lowering the Y
 * digits by log10 of the lot size. OhlcProviderSettings carries the ticker, interval, skipped
 * events and lot-price flag.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Data.NewHistory.L1Q;
using Jalvivex.ClientApi.Data.NewHistory.MktStateFilteringOhlcv;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlc
{
    public class OhlcDataProvider : Level1QuoteForwardingDataProvider<
        OhlcDataPoint, OhlcvDataPoint, MktStateFilteringOhlcvDataProvider, MktStateFilteringOhlcvProviderSettings, OhlcProviderSettings>,
        IOhlcDataProvider
    {
        public OhlcDataProvider(OhlcProviderSettings settings, IHistoryDataManager historyDataManager, ILevel1PushProvider level1PushProvider)
            : base(settings, new MktStateFilteringOhlcvProviderSettings(settings.Ticker, settings.Interval, settings.EventTypes),
                historyDataManager, level1PushProvider)
        {
        }

        protected override OhlcDataPoint? ConvertPoint(OhlcvDataPoint ohlcvPoint)
        {
            // Reading Result blocks until the lot-size task finishes when lot prices are shown.
            return Settings.ShowLotPrice ? new OhlcDataPoint(ohlcvPoint, Level1Cache.LotSizeTask.Result) : new OhlcDataPoint(ohlcvPoint);
        }

        public override IDisposable GetDecimalDigits(DecimalDigitsHandler<DateTime> dataHandler)
        {
            // Share-price mode passes the base digits through unchanged.
            if (!Settings.ShowLotPrice) return base.GetDecimalDigits(dataHandler);

            var taskCompletionSource = new TaskCompletionSource<DecimalDigitsArgs>();
            var digitsTask = taskCompletionSource.Task;
            // The base callback's answer is captured in a task so it can be awaited together with
            // the lot size.
            base.GetDecimalDigits((sender, x, y) => taskCompletionSource.SetResult(new DecimalDigitsArgs(x, y)));

            var tokenSource = new CancellationTokenSource();
            var cancellationToken = tokenSource.Token;
            // Y digits drop by log10 of the lot size, truncated toward zero by the int cast. For
            // example, Y digits 2 with lot size 100 gives 0, and lot size 3 gives 2 - 0.477, which
            // truncates to 1.
            Task.Factory.ContinueWhenAll(new Task[] { digitsTask, Level1Cache.LotSizeTask }, tasks =>
            {
                // If either task faulted or was cancelled, the token is cancelled and the next
                // line ends the continuation without calling the handler.
                if (tasks.Any(t => t.Status != TaskStatus.RanToCompletion)) tokenSource.Cancel();
                cancellationToken.ThrowIfCancellationRequested();
                dataHandler(this, digitsTask.Result.XDecimalDigits, (int)(digitsTask.Result.YDecimalDigits - Math.Log10(Level1Cache.LotSizeTask.Result)));
            }, cancellationToken);

            // The returned handle wraps the token source that the continuation was scheduled with.
            return new DisposableCancellationTokenSourceAdapter(tokenSource);
        }
    }

    /// <summary>
    /// Building this struct runs the SkippedTradeScheduleEventList checks, so duplicate or
    /// Undefined event types, or more than four of them, throw here.
    /// </summary>
    public struct OhlcProviderSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings, IMktStateFilteredDataProviderSettings
    {
        private readonly string ticker;
        private readonly ChartIntervals interval;
        private readonly MktStateFiltering.SkippedTradeScheduleEventList eventList;
        private readonly bool showLotPrice;

        public OhlcProviderSettings(string ticker, ChartIntervals interval, Common.TradeSchedule.TradeScheduleEventType[] eventTypes,
            bool showLotPrice)
        {
            this.ticker = ticker;
            this.interval = interval;
            this.showLotPrice = showLotPrice;
            this.eventList = new MktStateFiltering.SkippedTradeScheduleEventList(eventTypes);
        }

        public string Ticker { get { return ticker; } }
        public ChartIntervals Interval { get { return interval; } }
        /// <summary>
        /// Each read returns a newly built array in sorted order.
        /// </summary>
        public Common.TradeSchedule.TradeScheduleEventType[] EventTypes { get { return eventList.EventTypes; } }
        public bool ShowLotPrice { get { return showLotPrice; } }

        public override string ToString()
        {
            // Doubled braces print as literal braces, giving text like {Ohlc ticker ~ interval -
            // [types], Show share price}.
            return string.Format("{{Ohlc {0} ~ {1} - [{2}], {3}}}", ticker, interval, string.Join(", ", EventTypes),
                showLotPrice ? "Show lot price" : "Show share price");
        }
    }
}
