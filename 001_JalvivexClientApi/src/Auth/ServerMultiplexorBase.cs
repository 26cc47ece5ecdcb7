/*
 * Manages one socket channel per server for a single server type (data or execution), each keyed
 * by a name built from the type-wide channel name plus the server's address and port.
 * CreateChannel builds the socket channel, a ServerProxy with its outgoing message types
 * registered and a LoggedInBusSender, stores them together, lets the subclass update capabilities,
 * and subscribes this instance to bus messages coming from that server. Handle drops a fixed set
 * of message types and republishes every other message on the bus as coming from the type-wide
 * channel name. Subclasses supply the subscription, capability and message-registration hooks;
 * Start calls Subscribe, and Stop disposes all channels before calling Unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Modern2;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Config.Reader;
using Jalvivex.Config.Reader.Dummy;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Auth
{
    using Messages = Jalvivex.Common.Transport.Tcp.Messages;

    public abstract class ServerMultiplexorBase : IMultiplexorChannelsManager, IMessageHandler<object>
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #region class ChannelAndProxy

        /// <summary>
        /// Groups one server's channel, proxy and bus sender so they are created, looked up and
        /// torn down as a unit. Dispose releases the channel and then the proxy; the bus sender is
        /// not disposed here.
        /// </summary>
        public class ChannelAndProxy
        {
            public INamedStandaloneChannel Channel { get; }

            public ServerProxy Proxy { get; }

            public LoggedInBusSender BusSender { get; }

            public ChannelAndProxy(INamedStandaloneChannel channel, ServerProxy proxy, LoggedInBusSender busSender)
            {
                Channel = channel;
                Proxy = proxy;
                BusSender = busSender;
            }

            /// <summary>
            /// The same method of the same instance is passed to both bus.Subscribe and
            /// bus.Unsubscribe, so the predicate registered for a server is the one removed for it.
            /// </summary>
            public bool IsFromSpecificServer(IDictionary<string, string[]> h)
                => BusPredicates.IsFrom(h, Channel.Name);

            public void Dispose()
            {
                Channel.Dispose();
                Proxy.Dispose();
            }
        }

        #endregion

        #region this[]

        /// <summary>
        /// Keys are specific channel names from GenerateSpecificChannelName, so two servers with
        /// the same address and port share a key.
        /// </summary>
        private readonly IDictionary<string, ChannelAndProxy> specificChannelNameToProxy
            = new Dictionary<string, ChannelAndProxy>();
        #endregion

        /// <summary>
        /// 20000 ms, so a batch subscription response is awaited for up to 20 seconds.
        /// </summary>
        private const int ResponseTimeoutMilliseconds = 20000;
        private readonly IProtoBufLittleEndianSerializer littleEndianSerializer;
        private readonly IProtoBufBigEndianSerializer bigEndianSerializer;
        private readonly IResponseService responseService;
        protected readonly IBus bus;
        protected readonly string ChannelName;
        private bool _isDisposed;

        public MultiplexorTypes MultiplexorType { get; }

        protected ServerMultiplexorBase(
            IBus bus,
            IProtoBufLittleEndianSerializer littleEndianSerializer,
            IProtoBufBigEndianSerializer bigEndianSerializer,
            IResponseService responseService,
            MultiplexorTypes multiplexorType)
        {
            this.bus = bus;
            this.littleEndianSerializer = littleEndianSerializer;
            this.bigEndianSerializer = bigEndianSerializer;
            this.responseService = responseService;
            MultiplexorType = multiplexorType;
            // GetChannelName reads MultiplexorType, so that property must be assigned first; an
            // unsupported type throws here and no instance is built.
            ChannelName = GetChannelName();
        }

        public void Start()
        {
            Subscribe();
        }

        /// <summary>
        /// All per-server channels are disposed and unsubscribed before the subclass's own
        /// subscriptions are removed.
        /// </summary>
        public void Stop()
        {
            Clear();
            Unsubscribe();
        }

        protected IProtoBufLittleEndianSerializer LittleEndianSerializer => littleEndianSerializer;
        protected IProtoBufBigEndianSerializer BigEndianSerializer => bigEndianSerializer;

        /// <summary>
        /// True when the headers address the type-wide name ("DataServer" or "ExecutionServer")
        /// rather than one specific server channel.
        /// </summary>
        protected bool IsToMyTypeServer(IDictionary<string, string[]> headers) =>
            BusPredicates.IsTo(headers, ChannelName);

        /// <summary>
        /// Returns the specific channel name, or null when a channel for the same address and port
        /// already exists; the existing entry is kept and the duplicate is only logged. The new
        /// entry is in the map before UpdateCapabilities and the bus subscription run, so
        /// FindBusSender can already resolve it.
        /// </summary>
        public string CreateChannel(ReadOnlyServerInfo server)
        {
            string channelName = ChannelNames.GenerateSpecificChannelName(ChannelName, server.Address, server.Port);
            if (this.specificChannelNameToProxy.ContainsKey(channelName))
            {
                logger.Error("Duplicated channel {0} to {1} is ignored", channelName, server.ServerLogin.SafeSurround());
                return null;
            }

            var newChannel = CreateChannel(server, channelName);
            specificChannelNameToProxy.Add(channelName, newChannel);
            UpdateCapabilities(server, channelName);

            bus.Subscribe<object>(this, newChannel.IsFromSpecificServer);

            return channelName;
        }

        /// <summary>
        /// Disposes and unsubscribes every stored channel, then empties the map.
        /// </summary>
        public virtual void Clear()
        {
            foreach (var channelAndProxy in specificChannelNameToProxy.Values)
            {
                channelAndProxy.Dispose();
                bus.Unsubscribe<object>(this, channelAndProxy.IsFromSpecificServer);
            }

            specificChannelNameToProxy.Clear();
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when no channel exists for this
        /// address and port. The bus subscription is removed before the channel and proxy are
        /// disposed and the entry deleted.
        /// </summary>
        public virtual void DestroyChannel(ReadOnlyServerInfo server)
        {
            string channelName = ChannelNames.GenerateSpecificChannelName(ChannelName, server.Address, server.Port);
            var channelAndProxy = this.specificChannelNameToProxy[channelName];
            bus.Unsubscribe<object>(this, channelAndProxy.IsFromSpecificServer);
            channelAndProxy.Dispose();
            this.specificChannelNameToProxy.Remove(channelName);
        }

        protected abstract void UpdateCapabilities(ReadOnlyServerInfo server, string channelName);

        protected abstract void Subscribe();
        protected abstract void Unsubscribe();

        /// <summary>
        /// Default proxy shares this multiplexor's little- and big-endian serializers; subclasses
        /// can override to build a different proxy.
        /// </summary>
        protected virtual ServerProxy CreateServerProxy(INamedStandaloneChannel channel, IBus bus) =>
            new ServerProxy(channel, bus, littleEndianSerializer, bigEndianSerializer);

        protected abstract void RegisterOutgoingMessageTypes(ServerProxy proxy);

        /// <summary>
        /// Unknown channel names are ignored through the null-conditional call; only LoggedIn is
        /// reported as logged in, every other status as not logged in.
        /// </summary>
        public void OnStatusChanged(string channelName, ServerConnectionStatus newServerStatus)
        {
            FindBusSender(channelName)?.OnServerLoggedInChanged(channelName, newServerStatus == ServerConnectionStatus.LoggedIn);
        }

        /// <summary>
        /// The address config carries host, port and byte order from the server info; the socket
        /// send buffer is 8192 bytes. Outgoing types are registered on the proxy before
        /// FinishedInitialMessageRegistration is called.
        /// </summary>
        private ChannelAndProxy CreateChannel(
            ReadOnlyServerInfo server,
            string specificChannelName)
        {
            var addressConfig = DummyAddressReader.CreateInstance();
            addressConfig.Host = server.Address;
            addressConfig.Port = server.Port;
            addressConfig.UseBigEndian = server.UseBigEndian;

            const int sendBufferSize = 8192;
            var channel = new NamedStandaloneSocketChannelWithSettings(
                specificChannelName, sendBufferSize, addressConfig);

            var proxy = CreateServerProxy(channel, bus);
            RegisterOutgoingMessageTypes(proxy);
            proxy.FinishedInitialMessageRegistration();

            var busSender = new LoggedInBusSender(this.bus, specificChannelName);

            return new ChannelAndProxy(channel, proxy, busSender);
        }

        /// <summary>
        /// A null message throws at GetType. Types are compared exactly, so a subclass of a listed
        /// type is not dropped but forwarded. Forwarded messages get a from-header of the type-wide
        /// channel name, so bus consumers see them as coming from "DataServer" or "ExecutionServer"
        /// rather than from a specific server channel.
        /// </summary>
        public void Handle(object message, IDictionary<string, string[]> headers)
        {
            var messageType = message.GetType();
            if (messageType == typeof(ConnectedMessage)
                || messageType == typeof(ConnectingMessage)
                || messageType == typeof(DisconnectedMessage)
                || messageType == typeof(ConnectionPermit)
                || messageType == typeof(HeartBeatMessage)
                || messageType == typeof(PrintsHistoryResponse)
                || messageType == typeof(HistoryChartResponse)
                || messageType == typeof(AllSymbolsResponse)
                || messageType == typeof(DataSubscriptionResponse)
                || messageType == typeof(BatchDataSubscriptionResponse)
                || messageType == typeof(InitialTraderSettings)
                || messageType == typeof(ResetExecution)
                || messageType == typeof(EasyToBorrowListUpdate)
                || messageType == typeof(InitialDataBrackets)
                || messageType == typeof(Order)
                || messageType == typeof(OrderStatusUpdate)
                || messageType == typeof(Position)
                || messageType == typeof(Execution)
                || messageType == typeof(RiskStatusChanged))
            {
                return;
            }

            bus.SendObject(message, BusHeadersBuilder.FromHeader(ChannelName));
        }

        /// <summary>
        /// Maps Data to "DataServer" and Execution to "ExecutionServer"; any other value throws
        /// NotSupportedException.
        /// </summary>
        private string GetChannelName()
        {
            switch (MultiplexorType)
            {
                case MultiplexorTypes.Data:
                    return "DataServer";
                case MultiplexorTypes.Execution:
                    return "ExecutionServer";
                default:
                    throw new NotSupportedException("MultiplexorType " + MultiplexorType + " is not supported");
            }
        }

        /// <summary>
        /// Level1 symbols go into L1List and Level2 symbols into L2List; any other data type is
        /// logged and nothing is sent. The response wait is registered with the request's id before
        /// the request is sent.
        /// </summary>
        protected void SendBatchDatasubscriptionRequestToServer(
            Jalvivex.ClientApi.Data.BatchOneMarketDataSubscriptionRequest message,
            string serverChannel)
        {
            BatchDataSubscriptionRequest req;
            switch (message.DataType)
            {
                case DataType.Level1:
                    req = new BatchDataSubscriptionRequest { L1List = message.SymbolsList };
                    break;
                case DataType.Level2:
                    req = new BatchDataSubscriptionRequest { L2List = message.SymbolsList };
                    break;
                default:
                    logger.Error("Unexpected datatype in batch datasubscription request: {0}", message);
                    return;
            }
            PrepareWaitForResponse<BatchDataSubscriptionResponse>(req.RequestId);
            SendToChannel(serverChannel, req);
        }

        /// <summary>
        /// Sends the message towards the server through that channel's bus sender; if no channel
        /// with this name exists, the message is logged as an error and dropped.
        /// </summary>
        protected void SendToChannel<T>(string specificChannelName, T message) where T : class
        {
            var sender = FindBusSender(specificChannelName);
            if (sender == null)
            {
                logger.Error("{0} message can't be send to channel '{1}' - bus sender not found", message.GetType(), specificChannelName);
                return;
            }

            sender.SendTo(message);
        }

        /// <summary>
        /// Like SendToChannel, but publishes the message as coming from the server channel; a
        /// missing sender also logs and drops.
        /// </summary>
        protected void SendFromChannel<T>(string specificChannelName, T message) where T : class
        {
            var sender = FindBusSender(specificChannelName);
            if (sender == null)
            {
                logger.Error("{0} message can't be send from channel '{1}' - bus sender not found", message.GetType(), specificChannelName);
                return;
            }

            sender.SendFrom(message);
        }

        private LoggedInBusSender FindBusSender(string specificChannelName)
        {
            ChannelAndProxy channelAndProxy;
            // Returns null for unknown names instead of throwing, which callers use to log and
            // skip.
            return specificChannelNameToProxy.TryGetValue(specificChannelName, out channelAndProxy) ? channelAndProxy.BusSender : null;
        }

        /// <summary>
        /// Asks the response service for a handle that waits up to ResponseTimeoutMilliseconds for
        /// the given request id and logs the outcome when it completes. The continuation task is
        /// not awaited, so the caller returns at once; the cast to T yields null for a response of
        /// another type.
        /// </summary>
        private void PrepareWaitForResponse<T>(Guid requestId) where T : class, IResponseMessage
        {
            responseService
                .GetResponseHandle(requestId, ResponseTimeoutMilliseconds)
                .ContinueWith(r =>
                {
                    LogResult(r, requestId);
                    return r.Result as T;
                });
        }

        /// <summary>
        /// A null result is logged at Info as a timeout or lost response; any non-null result is
        /// logged at Debug as received.
        /// </summary>
        private void LogResult(Task<IResponseMessage> response, Guid requestId)
        {
            if (response.Result == null)
            {
                logger.Info("Response timed out or lost for request {0}", requestId);
                return;
            }
            logger.Debug("Response recieved for request {0}", requestId);
        }
    }
}
