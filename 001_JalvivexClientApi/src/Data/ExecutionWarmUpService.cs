/*
 * Keeps execution servers ready to trade the tickers that traders use, with a reference count per
 * server channel and ticker. The first subscription for a ticker on a channel sends a
 * PrepareToTradeRequest, and the last unsubscription sends an UnprepareToTradeRequest. When an
 * execution server logs in again, every ticker counted for it is sent in one
 * BatchPrepareToTradeRequest. Replies are only awaited so they can be logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils.Extensions;
using NGTcpClient;
using NLog;

namespace Jalvivex.ClientApi.Data
{
    public class ExecutionWarmUpService : IDisposable
    {
        /// <summary>
        /// Each reply is given 20 seconds; after that the response handle completes with no result
        /// and is logged as timed out or lost.
        /// </summary>
        private const int ResponseTimeoutMilliseconds = 20000;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBus _bus;
        private readonly IResponseService _responseService;
        private readonly IExecutionServerNameProvider _nameProvider;
        private readonly IServersMultiplexor _serversMultiplexor;
        private bool _disposed;

        /// <summary>
        /// Channel, then ticker, then the number of active subscriptions. An inner dictionary is
        /// removed once it is empty.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, int>> _subscribedLevel1TickersByExecutionServers = new Dictionary<string, Dictionary<string, int>>();

        public ExecutionWarmUpService(IBus bus,
                                      IExecutionServerNameProvider nameProvider,
                                      IServersMultiplexor serversMultiplexor,
                                      IResponseService responseService)
        {
            _bus = bus;
            _responseService = responseService;
            _nameProvider = nameProvider;
            _serversMultiplexor = serversMultiplexor;
            // Subscribed for the whole lifetime of the service; Dispose unsubscribes.
            _serversMultiplexor.ServerStatusChanged += OnServerStatusChanged;
        }

        public void Dispose()
        {
            // A repeated Dispose does nothing, so the handler is not removed twice.
            if (_disposed) return;
            _disposed = true;
            _serversMultiplexor.ServerStatusChanged -= OnServerStatusChanged;
        }

        private void OnServerStatusChanged(object sender, ServerStatusChangedArgs e)
        {
            // On every execution server login, all tickers counted for that server are sent again
            // in one batch; they are counted under the server's login, the status names its channel.
            if (e.ServerName == "ExecutionServer" && e.Status == (Common.Auth.ServerConnectionStatus)ClientConnectionStatus.Log_In)
            {
                var server = _serversMultiplexor.ExecutionServerInfos.FirstOrDefault(s => ChannelNames.GenerateSpecificChannelName(e.ServerName, s.Address, s.Port) == e.ServerChannelName);
                if (server != null) ResubscribeLevel1(server.ServerLogin);
            }
        }

        private void ResubscribeLevel1(string channel)
        {
            List<string> tickers;
            BatchPrepareToTradeRequest request;

            // copy tickers on initilized channel
            lock (_subscribedLevel1TickersByExecutionServers)
            {
                // A server with no counted tickers gets no batch request.
                if (!_subscribedLevel1TickersByExecutionServers.TryGetValue(channel, out var tickersOnChannel)) return;
                // The tickers are copied under the lock and the request is sent outside it, so the
                // bus send does not block subscribe or unsubscribe calls.
                tickers = new List<string>(tickersOnChannel.Keys);
            }

            request = new BatchPrepareToTradeRequest(tickers);
            PrepareWaitForResponse<BatchPrepareToTradeResponse>(request.RequestId);
            _bus.SendTo(request, channel);
            Logger.Debug("BatchPrepareToTradeRequest sent to {0} ({1})", channel, request);
        }

        public void SubscribeLevel1FromServersIfNeeded(string userName, Guid segmentId, string ticker)
        {
            if (!_nameProvider.TryGetServerName(userName, segmentId, out var channel))
            {
                Logger.Warn("Not found execution server for Trader: {0}, Segment: {1}", userName, segmentId);
                return;
            }

            PrepareToTradeRequest request;
            lock (_subscribedLevel1TickersByExecutionServers)
            {
                // Each call increments the count; only the call that moves it from 0 to 1 sends a
                // request. For example, three calls for the same ticker on one channel send one
                // PrepareToTradeRequest and leave the count at 3.
                var tickersOnChannel = _subscribedLevel1TickersByExecutionServers.GetOrAdd(channel, () => new Dictionary<string, int>());
                var count = tickersOnChannel.GetOrAdd(ticker, () => 0);
                tickersOnChannel[ticker] = count + 1;
                if (count > 0)
                {
                    return;
                }
            }

            request = new PrepareToTradeRequest(ticker);
            PrepareWaitForResponse<PrepareToTradeResponse>(request.RequestId);
            _bus.SendTo(request, channel);
            Logger.Debug("PrepareToTradeRequest send to {1}. Ticker={0}, DataType=Level1", ticker, channel);
        }

        public void UnsubscribeLevel1FromServers(string userName, Guid segmentId, string ticker)
        {
            if (!_nameProvider.TryGetServerName(userName, segmentId, out var channel))
            {
                Logger.Warn("Not found execution server for Trader: {0}, Segment: {1}", userName, segmentId);
                return;
            }

            UnprepareToTradeRequest request;
            lock (_subscribedLevel1TickersByExecutionServers)
            {
                // Unsubscribing a ticker that was never counted on this channel does nothing.
                if (!_subscribedLevel1TickersByExecutionServers.TryGetValue(channel, out var tickersOnChannel)
                    || !tickersOnChannel.TryGetValue(ticker, out var tickersCount))
                {
                    return;
                }

                tickersOnChannel[ticker] = tickersCount - 1;
                // Only the call that brings the count from 1 to 0 goes on to remove the entry and
                // send the request; from 3, two calls just decrement and the third unprepares.
                if (tickersCount != 1)
                {
                    return;
                }

                tickersOnChannel.Remove(ticker);
                if (!tickersOnChannel.Any())
                {
                    // The channel entry is dropped with its last ticker, so a later login finds
                    // nothing to resubscribe.
                    _subscribedLevel1TickersByExecutionServers.Remove(channel);
                }
            }
            
            Logger.Debug("Global level1 unsubscribe for symbol={0}", ticker);
            request = new UnprepareToTradeRequest(ticker);
            PrepareWaitForResponse<UnprepareToTradeResponse>(request.RequestId);
            _bus.SendTo(request, channel);
            Logger.Debug("UnprepareToTradeResponse send to {1}. Ticker={0}", ticker, channel);
        }

        private void PrepareWaitForResponse<T>(Guid requestId) where T : class, IResponseMessage
        {
            // The continuation only logs; the converted response it returns is discarded, and
            // nothing waits for it.
            _responseService.GetResponseHandle(requestId, ResponseTimeoutMilliseconds)
                .ContinueWith(r =>
                {
                    LogResult(r, requestId);
                    return r.Result as T;
                });
        }

        private void LogResult(System.Threading.Tasks.Task<IResponseMessage> response, Guid requestId)
        {
            // A null result counts as a timeout or a lost reply.
            if (response.Result == null)
            {
                Logger.Info("Response timed out or lost for request {0}", requestId);
            }
            else
            {
                Logger.Debug("Response recieved for request {0}", requestId);
            }
        }
    }
}
