/*
 * Caches, for each execution server, the set of tickers it reports as easy to borrow, and answers
 * whether a ticker is easy or hard to borrow. When the base listener reports a server login, a
 * request is sent that carries the upload time of the list already held for that server. Updates
 * come back through Handle, which accepts only messages from the ExecutionServer channel and
 * replaces that server's cached list with a new immutable snapshot. Lookups resolve a trader and
 * segment to a server name first. An unknown server or an empty list counts as easy to borrow.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientApi.Exec
{
    public class EasyToBorrowService : ServerLoggedInListener, IEasyToBorrowService, IMessageHandler<EasyToBorrowListUpdate>
    {
        /// <summary>
        /// The key is the server name derived from the channel; each update swaps in a whole new
        /// snapshot instead of changing an existing one.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImmutableEasyToBorrowListData> _easyToBorrowByServer;

        private readonly IExecutionServerNameProvider _serverNameProvider;
        private readonly IChannelToExecutionServerNameConverter _channelToNameConverter;
        private readonly IBus _bus;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public EasyToBorrowService(
            IBus bus,
            IExecutionServerNameProvider serverNameProvider,
            IChannelToExecutionServerNameConverter channelToExecutionNameConverter,
            IServersMultiplexor serversMultiplexor) : base(serversMultiplexor, new[] { "ExecutionServer" })
        {
            _easyToBorrowByServer = new ConcurrentDictionary<string, ImmutableEasyToBorrowListData>();
            _serverNameProvider = serverNameProvider;
            _channelToNameConverter = channelToExecutionNameConverter;
            _bus = bus;
            // The same filter is passed again on unsubscribe, so only execution-server updates
            // reach Handle.
            _bus.Subscribe<EasyToBorrowListUpdate>(this, IsFromExecutionServer);
        }

        public override void Dispose()
        {
            // The base listener is disposed before the bus handler is removed.
            base.Dispose();

            _bus.Unsubscribe<EasyToBorrowListUpdate>(this, IsFromExecutionServer);
        }

        public event EventHandler EasyToBorrowChanged;

        public BorrowState? FindBorrowState(string ticker, string traderId, Guid segmentId)
        {
            // Returns null, rather than a borrow state, only when the trader and segment cannot be
            // mapped to an execution server.
            if (!_serverNameProvider.TryGetServerName(traderId, segmentId, out string executionServerName))
            {
                Logger.Warn("Trying to check ETB for user {0} and segment {1} with missing ES name", traderId, segmentId);
                return null;
            }

            return FindBorrowState(ticker, executionServerName);
        }

        public void Handle(EasyToBorrowListUpdate message, IDictionary<string, string[]> headers)
        {
            Logger.Trace("Got easy to borrow update for request {0}", message.RequestId);

            // A null ticker list becomes an empty set, which FindBorrowState treats as everything
            // easy to borrow. Each update builds a new set, so no snapshots share one.
            var list = new HashSet<string>(message.EasyToBorrow ?? Enumerable.Empty<string>());
            var easyToBorrowList = new ImmutableEasyToBorrowListData(list, message.UploadDateTime);
            // The list is stored under the server name derived from the sending channel.
            _easyToBorrowByServer.AddOrUpdate(_channelToNameConverter.Convert(headers.From()), easyToBorrowList);
            var handler = EasyToBorrowChanged;
            if (handler != null)
            {
                EventUtil.Raise(handler, this, new EventArgs());
            }
        }

        private bool IsFromExecutionServer(IDictionary<string, string[]> obj)
        {
            // Keeps only messages whose general channel name is ExecutionServer.
            return ChannelNames.GeneralChannelName(obj.From()) == "ExecutionServer";
        }

        /// <summary>
        /// Each reported login triggers a fresh request, so a reconnecting server is asked again.
        /// </summary>
        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities)
        {
            RequestEasyToBorrows(serverChannelName);
        }

        private void RequestEasyToBorrows(string executionServerChannelName)
        {
            var message = new EasyToBorrowListRequest
                          {
                              UpdateDateTime = _easyToBorrowByServer.TryGetValue(_channelToNameConverter.Convert(executionServerChannelName), 
                                                                                                     out var easyToBorrowListData)
                                                         ? easyToBorrowListData.UpdateTime
                                                         : DateTime.MinValue
                          };

            Logger.Trace("Send easy to borrow list request {0} to {1}", message.RequestId, executionServerChannelName);

            _bus.SendTo(message, executionServerChannelName);
        }

        private BorrowState FindBorrowState(string ticker, string executionServerName)
        {
            if (!_easyToBorrowByServer.TryGetValue(executionServerName, out ImmutableEasyToBorrowListData etbForCurrentServer))
            {
                Logger.Warn("Trying to check ETB on unknown or not ready ES {0}", executionServerName);
                // Until a server's list arrives, every ticker is reported as easy to borrow.
                return BorrowState.ETB;
            }

            if (!etbForCurrentServer.EasyToBorrow.Any())
            {
                return BorrowState.ETB;
            }

            // With the list {"A","B"}, "A" gives ETB and "C" gives HTB. The set uses the default
            // string comparer, so matching is case-sensitive.
            return etbForCurrentServer.EasyToBorrow.Contains(ticker) ? BorrowState.ETB : BorrowState.HTB;
        }

        /// <summary>
        /// Pairs a ticker set with its upload time and holds the set it was given without copying
        /// it.
        /// </summary>
        private class ImmutableEasyToBorrowListData
        {
            public ImmutableEasyToBorrowListData(HashSet<string> etbs, DateTime updateTime)
            {
                EasyToBorrow = etbs;
                UpdateTime = updateTime;
            }

            public HashSet<string> EasyToBorrow { get; }
            public DateTime UpdateTime { get; }
        }
    }
}
