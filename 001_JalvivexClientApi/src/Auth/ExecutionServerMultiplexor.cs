/*
 * Routes client trading messages from the bus to the channel of the execution server that should
 * receive them. UpdateCapabilities records each server login with its channel name in a forward
 * and a reverse map, and DestroyChannel and Clear drop forward entries. Prepare, unprepare,
 * batch-prepare and trading-parameter requests are addressed by the bus To header, which must name
 * a known server login. Order, replace, cancel, manual cancel and manual trade messages are
 * resolved from trader and segment, first through the name provider and then through the forward
 * map. Unresolved messages are logged and dropped, except manual trades, which get a failed
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Service;
using NLog;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Auth
{
    /// <summary>
    /// Маршрутизирует запросы к серверам исполнения
    /// </summary>
    public class ExecutionServerMultiplexor : ServerMultiplexorBase, 
       IMessageHandler<PrepareToTradeRequest> ,
       IMessageHandler<UnprepareToTradeRequest> ,
       IMessageHandler<BatchPrepareToTradeRequest> ,
        IMessageHandler<TradingParametersDatabaseRequest>,
        IMessageHandler<Order>,
        IMessageHandler<ReplaceOrder>,
        IMessageHandler<CancelOrder>,
        IMessageHandler<ManualCancelOrder>,
        IMessageHandler<ManualTradeRequest>,
        IChannelToExecutionServerNameConverter
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IExecutionServerNameProvider executionServerLoginProvider;
        private readonly IExecutionServerNamesProvider serversProvider;

        /// <summary>
        /// Forward map from server login to channel name; it decides both IsToExeServer and every
        /// send, so a login missing here makes its messages unroutable.
        /// </summary>
        private readonly IDictionary<string, string> serverLoginToChannelName = new Dictionary<string, string>();
        /// <summary>
        /// Reverse map used only by IChannelToExecutionServerNameConverter.Convert to name the
        /// server behind an incoming channel.
        /// </summary>
        private readonly IDictionary<string, string> channelNameToServerLogin = new Dictionary<string, string>();

        public ExecutionServerMultiplexor(IBus bus, IProtoBufLittleEndianSerializer serializer,
            IExecutionServerNameProvider executionServerLoginProvider,
            IExecutionServerNamesProvider serversProvider,IResponseService responseService)
            : base(bus, serializer,null,responseService,MultiplexorTypes.Execution)
        {
            this.executionServerLoginProvider = executionServerLoginProvider;
            this.serversProvider = serversProvider;
        }

        protected override void UpdateCapabilities(ReadOnlyServerInfo server, string channelName)
        {
            // Both maps are written together and overwritten on repeat: registering login "A" on
            // channel "c1" and then on "c2" leaves A→c2 in the forward map, while the reverse map
            // then holds both c1→A and c2→A.
            serverLoginToChannelName[server.ServerLogin] = channelName;
            channelNameToServerLogin[channelName] = server.ServerLogin;
        }

        protected override void Subscribe()
        {
            // Header-addressed requests pass the filter only when their To header names a login
            // already in the forward map.
            bus.Subscribe<PrepareToTradeRequest>(this, IsToExeServer);
            bus.Subscribe<UnprepareToTradeRequest>(this, IsToExeServer);
            bus.Subscribe<BatchPrepareToTradeRequest>(this, IsToExeServer);

            bus.Subscribe<TradingParametersDatabaseRequest>(this, IsToExeServer);

            // Order-type messages use the base class's IsToMyTypeServer filter and are routed by
            // trader and segment, not by header.
            bus.Subscribe<Order>(this, IsToMyTypeServer);
            bus.Subscribe<ReplaceOrder>(this, IsToMyTypeServer);
            bus.Subscribe<CancelOrder>(this, IsToMyTypeServer);
            bus.Subscribe<ManualCancelOrder>(this, IsToMyTypeServer);
            bus.Subscribe<ManualTradeRequest>(this, IsToMyTypeServer);
        }

        protected override void Unsubscribe()
        {
            // Mirrors Subscribe type for type, with the same filter methods.
            bus.Unsubscribe<PrepareToTradeRequest>(this, IsToExeServer);
            bus.Unsubscribe<UnprepareToTradeRequest>(this, IsToExeServer);
            bus.Unsubscribe<BatchPrepareToTradeRequest>(this, IsToExeServer);

            bus.Unsubscribe<TradingParametersDatabaseRequest>(this, IsToExeServer);

            bus.Unsubscribe<Order>(this, IsToMyTypeServer);
            bus.Unsubscribe<ReplaceOrder>(this, IsToMyTypeServer);
            bus.Unsubscribe<CancelOrder>(this, IsToMyTypeServer);
            bus.Unsubscribe<ManualCancelOrder>(this, IsToMyTypeServer);
            bus.Unsubscribe<ManualTradeRequest>(this, IsToMyTypeServer);
        }

        private bool IsToExeServer(IDictionary<string, string[]> headers)
        {
            // Null headers, a missing To value or a blank one all yield false; for example, To =
            // "exe1" passes only after UpdateCapabilities has registered login "exe1".
            var to = headers != null ? BusPredicates.To(headers) : null;
            return !string.IsNullOrWhiteSpace(to) && serverLoginToChannelName.ContainsKey(to);
        }

        protected override void RegisterOutgoingMessageTypes(ServerProxy proxy)
        {
            ClientApiInstaller.RegisterOutgoingProtoBufMessagesToExecutionServer(proxy);
        }

        /// <summary>
        /// Two-step lookup: the user name and segment give a server login through the name
        /// provider, then the forward map gives the channel; each failure logs an error and returns
        /// false with channelName null.
        /// </summary>
        private bool TryGetChannel(string userName, Guid segmentId, out string channelName)
        {
            string serverLogin;
            if (!executionServerLoginProvider.TryGetServerName(userName, segmentId, out serverLogin))
            {
                logger.Error("No trading parameters for {0},{1} found", userName, segmentId);
                channelName = null;
                return false;
            }
            // A login with no registered channel fails here, for example when the provider names a
            // server whose channel has been destroyed; TryGetValue leaves channelName null.
            if (!serverLoginToChannelName.TryGetValue(serverLogin, out channelName))
            {
                logger.Error("No {0} server for segment {1} found", MultiplexorType, segmentId);
                return false;
            }
            logger.Debug("Execution server channel resolved: {0} -> {1}", serverLogin, channelName);
            return true;
        }

        public void Handle(PrepareToTradeRequest message, IDictionary<string, string[]> headers)
        {
            // The To header is read again here even though the filter has checked it, so a call
            // whose headers lack a destination is logged and ignored.
            var server = BusPredicates.To(headers);
            if (server == null)
            {
                logger.Error("unable to find destination in headers {0} PrepareToTradeRequest won't be sent",
                    headers.Select(h => h.Key + ":" + h.Value.SafeJoin(", ")).SafeJoin(", "));
                return;
            }

            string channelName;
            // TryGetValue leaves channelName null for an unknown login, which the null check below
            // relies on.
            serverLoginToChannelName.TryGetValue(server, out channelName);
            if (channelName == null)
            {
                logger.Error("unable to find execution servers related to the {0} market. PrepareToTradeRequest {1} won't be sent",
                    message.Market, message);
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(UnprepareToTradeRequest message, IDictionary<string, string[]> headers)
        {
            var server = BusPredicates.To(headers);
            if (server == null)
            {
                logger.Error("unable to find destination in headers {0} UnprepareToTradeRequest won't be sent",
                    headers.Select(h => h.Key + ":" + h.Value.SafeJoin(", ")).SafeJoin(", "));
                return;
            }

            string channelName;
            serverLoginToChannelName.TryGetValue(server, out channelName);
            if (channelName == null)
            {
                logger.Error("unable to find execution servers related to the {0} market. UnprepareToTradeRequest {1} won't be sent",
                    message.Market, message);
                return;
            }
            // Sent through bus.SendTo directly rather than through the base SendToChannel used by
            // the prepare request handler.
            bus.SendTo(message, channelName);
        }

        public void Handle(BatchPrepareToTradeRequest message, IDictionary<string, string[]> headers)
        {
            var server = BusPredicates.To(headers);
            if (server == null)
            {
                logger.Error("unable to find destination in headers {0} BatchPrepareToTradeRequest won't be sent",
                   headers.Select(h => h.Key + h.Value.SafeJoin(", ")).SafeJoin(", "));
                return;
            }

            string channelName;
            serverLoginToChannelName.TryGetValue(server, out channelName);
            if (channelName == null)
            {
                // Logged as a warning, not an error, unlike the other header-addressed handlers.
                logger.Warn("unable to find execution servers related to the {0} server. BatchDataSubscriptionRequest won't be sent",
                    server);
                return;
            }
            bus.SendTo(message, channelName);
        }

        public override void Clear()
        {
            base.Clear();
            // Forward entries are dropped after base cleanup so IsToExeServer stops accepting
            // requests for the removed servers.
            serverLoginToChannelName.Clear();
        }

        public override void DestroyChannel(ReadOnlyServerInfo server)
        {
            base.DestroyChannel(server);
            // Removing the login from the forward map makes later requests addressed to it fail
            // both the filter and the lookups.
            serverLoginToChannelName.Remove(server.ServerLogin);
        }

        public void Handle(Order message, IDictionary<string, string[]> headers)
        {
            string channelName;
            if (!TryGetChannel(message.TraderId, message.SegmentId, out channelName))
                return;
            SendToChannel(channelName, message);
        }

        public void Handle(ReplaceOrder message, IDictionary<string, string[]> headers)
        {
            string channelName;
            // Routing uses the new order's trader and segment, so the replacement goes to the
            // server resolved for the new order.
            if (!TryGetChannel(message.NewOrder.TraderId, message.NewOrder.SegmentId, out channelName))
                return;
            SendToChannel(channelName, message);
        }

        public void Handle(CancelOrder message, IDictionary<string, string[]> headers)
        {
            string channelName;
            if (!TryGetChannel(message.TraderId, message.SegmentId, out channelName))
                return;
            SendToChannel(channelName, message);
        }

        string IChannelToExecutionServerNameConverter.Convert(string headersFrom)
        {
            string serverLogin;
            // Returns the server login registered for the channel, or null for a channel never
            // seen by UpdateCapabilities.
            channelNameToServerLogin.TryGetValue(headersFrom, out serverLogin);
            return serverLogin;
        }

        public void Handle(ManualCancelOrder message, IDictionary<string, string[]> headers)
        {
            string channelName;
            if (!TryGetChannel(message.TraderId, message.SegmentId, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(ManualTradeRequest message, IDictionary<string, string[]> headers)
        {
            string channelName;
            if (!TryGetChannel(message.TraderId, message.SegmentId, out channelName))
            {
                // Unlike the other order handlers, a lookup failure is answered with a failed
                // StandardResponseMessage carrying the request's RequestId and a translated
                // description naming trader, segment and market.
                StandardResponseMessage response = new StandardResponseMessage
                {
                    ResultDescription = Strings.T("Failed to find channel for {0} {1} {2}", message.TraderId, message.SegmentId, message.Market),
                    RequestId = message.RequestId,
                    ResultType = RequestResultType.Failed
                };
                SendFromChannel(channelName, response);
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(TradingParametersDatabaseRequest message, IDictionary<string, string[]> headers)
        {
            var server = BusPredicates.To(headers);
            if (server == null)
            {
                logger.Error("unable to find destination in headers {0} {1} won't be sent",
                    headers.Select(h => h.Key + ":" + h.Value.SafeJoin(", ")).SafeJoin(", "),
                    nameof(TradingParametersDatabaseRequest));
                return;
            }

            string channelName;

            // Here the boolean result of TryGetValue is checked instead of testing channelName for
            // null.
            if (!serverLoginToChannelName.TryGetValue(server, out channelName))
            {
                logger.Error("unable to find execution servers related to the {0} executionServerName. {1} won't be sent",
                    server, 
                    nameof(TradingParametersDatabaseRequest));
                return;
            }
            SendToChannel(channelName, message);
        }
    }
}
