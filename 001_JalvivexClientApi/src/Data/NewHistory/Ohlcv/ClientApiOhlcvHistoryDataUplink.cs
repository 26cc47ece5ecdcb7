/*
 * Requests history bars for one ticker and interval from "DataServer" over the bus. It completes
 * each request either when a response arrives or when the response service reports nothing within
 * the timeout. The response handle is obtained before the message is sent, so the wait is already
 * set up when the reply comes back. Replies for another ticker or interval are only logged.
 * Matching replies are converted to points on a separate task, dropping zero bars and any bar the
 * optional filter rejects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlcv
{
    public class ClientApiOhlcvHistoryDataUplink : AbstractHistoryDataUplink<DateTime, OhlcvDataPoint>
    {
        /// <summary>
        /// 60000 ms, which is one minute per request.
        /// </summary>
        private const int DefaultRequestTimeoutMs = 60000;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly string ticker;
        private readonly ChartIntervals interval;
        private readonly IBus bus;
        private readonly IResponseService responseService;
        /// <summary>
        /// Null means only zero bars are skipped.
        /// </summary>
        private Func<BarChart, bool> ignoreBar;

        public ClientApiOhlcvHistoryDataUplink(string ticker, ChartIntervals interval, IBus bus, IResponseService responseService)
        {
            this.ticker = ticker;
            this.interval = interval;
            this.responseService = responseService;
            this.bus = bus;
        }

        public Func<BarChart, bool> IgnoreBar { set { ignoreBar = value; } }

        public override void SendRequest(DataRequest<DateTime, OhlcvDataPoint> dataRequest)
        {
            var requestMessage = OhlcvDataUtils.CreateRequest(dataRequest, this.ticker, this.interval);
            // A null result is treated as a timeout or lost reply.
            responseService.GetResponseHandle(requestMessage.RequestId, DefaultRequestTimeoutMs).ContinueWith(t =>
            {
                if (t.Result == null)
                {
                    OnRequestTimeout(requestMessage.RequestId);
                }
                else HandleResponse((HistoryChartResponse)t.Result);
            });
            // Sending happens only after the response handle exists.
            bus.SendTo(requestMessage, "DataServer");
            logger.Info("HistoryChartRequest {0} sent to {1}", requestMessage, "DataServer");
        }

        protected override void GotRequestResultSubscriber()
        {
        }

        protected override void LostRequestResultSubscriber()
        {
        }

        /// <summary>
        /// Zero bars are rejected before the optional filter is consulted.
        /// </summary>
        private bool IgnoreBarInternal(BarChart bar)
        {
            if (bar.IsZeroBar()) return true;
            if (ignoreBar == null) return false;
            return ignoreBar(bar);
        }

        protected virtual OhlcvDataPoint[] GetPoints(List<BarChart> serverBars)
        {
            return serverBars.GetPoints(interval, IgnoreBarInternal);
        }

        public void HandleResponse(HistoryChartResponse message)
        {
            if (message == null) throw new ArgumentNullException("message");

            // Only the first bar's interval is checked. A reply with null or empty Bars is
            // accepted as long as the symbol matches.
            if (message.Symbol != ticker || message.Bars != null && message.Bars.Any() && message.Bars[0].Interval != interval)
            {
                logger.Info("Recieved HistoryChartResponse for ticker {0} interval {2}, containing {1} bars and it'll be ignored", message.Symbol,
                    message.Bars != null ? message.Bars.Count.ToString() : "null", message.Bars == null || message.Bars.Count <= 0 ? string.Empty : message.Bars[0].Interval.ToString());
                return;
            }
            LogMessage(message);

            // The result type is read here, outside the task that reports it.
            var resultType = message.DataResultType;

            // Do not handle response in the same thread as subscription callback, use task instead
            Task.Factory.StartNew(() => OnRequestSatisfied(message.RequestId, resultType, delegate
            {
                // A null bar list reports null points rather than an empty array.
                return message.Bars != null
                    ? GetPoints(message.Bars)
                        : null;
            }));
        }

        /// <summary>
        /// Overridable; the timeout is reported with null points.
        /// </summary>
        protected virtual void OnRequestTimeout(Guid requestId)
        {
            logger.Warn("Request {0} is timed out or result lost", requestId);
            // A timeout completes the request as timed out with no points, so waiting
            // consumers are not left pending.
            this.OnRequestSatisfied(
                requestId,
                DataResultType.Timeout,
                null);
        }

        /// <summary>
        /// At trace level every bar is written out. Otherwise an info line gives the count, the
        /// interval and the first and last bar times.
        /// </summary>
        private static void LogMessage(HistoryChartResponse message)
        {
            if (logger.IsTraceEnabled)
            {
                if (message.Bars != null && message.Bars.Any())
                {
                    logger.Trace("Recieved HistoryChartResponse for ticker {0} interval {2}, containing {1} bars, bounds = {3}. bars:\r\n {4}",
                        message.Symbol, message.Bars.Count, message.Bars[0].Interval, "[" + message.Bars[0].Time + ", " + message.Bars[message.Bars.Count - 1].Time + "]",
                        string.Join("\r\n", message.Bars.Select(x => x.ToString())));
                }
                else
                {
                    logger.Trace("Recieved HistoryChartResponse for ticker {0}, containing no bars", message.Symbol);
                }
            }
            else
            {
                // The bounds show as "[null]" for a null list and "[0]" for an empty one.
                logger.Info("Recieved HistoryChartResponse for ticker {0} interval {2}, containing {1} bars, bounds = {3}", message.Symbol,
                    message.Bars != null ? message.Bars.Count.ToString() : "null", message.Bars == null || message.Bars.Count <= 0 ? string.Empty : message.Bars[0].Interval.ToString(),
                    message.Bars != null ? "[" + (message.Bars.Count > 0 ? message.Bars[0].Time + ", " + message.Bars[message.Bars.Count - 1].Time : "0") + "]" : "[null]");
            }
        }
    }
}
