/*
 * Bridges one named standalone channel, the connector, to the bus in both directions. The
 * constructor hooks the connector's receive and state events and subscribes eight control
 * messages, each filtered by IsToChannel so that only bus messages addressed to this connector's
 * name reach it. Dispose removes those subscriptions and disposes the handlers gathered through
 * AddHandler. State changes are republished on the bus as connected, disconnected or connecting
 * messages with a "from" header naming the channel. Subclasses decode incoming bytes and implement
 * Register<T> for outgoing types, then call FinishedInitialMessageRegistration, which sets
 * WorkFinishedEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.Common.Sequencing;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Interface;
using NLog;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    /// <summary>
    /// Listed in three preinit sequences; its WorkFinishedEvent stays unset until
    /// FinishedInitialMessageRegistration is called.
    /// </summary>
    [PartOfSequence("HS connector preinit")]
    [PartOfSequence("SM connector preinit")]
    [PartOfSequence("DS connector preinit")]
    public abstract class BaseServerProxy :
        IWorkFinishedHandleProvider,
        System.IDisposable,
        IMessageHandler<RenameChannelMessage>,
        IMessageHandler<DisconnectChannelMessage>,
        IMessageHandler<ConnectChannelMessage>,
        IMessageHandler<EnableChannelReconnectMessage>,
        IMessageHandler<DisableChannelReconnectMessage>,
        IMessageHandler<ReconnectChannelMessage>,
        IMessageHandler<ChangeChannelParametersMessage>,
        IMessageHandler<IgnoreDataMessage>
    {
        /// <summary>
        /// Both serializers are kept, and Serializer picks the one matching the connector's current
        /// byte order, so a later change through ChangeChannelParametersMessage is followed.
        /// </summary>
        protected BaseServerProxy(INamedStandaloneChannel connector, IBus bus, IProtoBufLittleEndianSerializer littleEndianSerializer, IProtoBufBigEndianSerializer bigEndianSerializer)
        {
            this.bus = bus;
            this.littleEndianSerializer = littleEndianSerializer;
            this.bigEndianSerializer = bigEndianSerializer;
            this.connector = connector;

            // Reconnects start disabled, and only EnableChannelReconnectMessage turns them on;
            // ReconnectChannelMessage behaves differently depending on this flag.
            connector.AutoReconnect = false;
            connector.MessageReceivedNamed += OnMessageReceivedNamed;
            connector.StateChangedNamed += OnStateChangedNamed;

            // Every subscription uses IsToChannel, which reads the connector's name at delivery
            // time, so after a RenameChannelMessage the proxy answers to the new name.
            bus.Subscribe<RenameChannelMessage>(this, IsToChannel);
            bus.Subscribe<DisconnectChannelMessage>(this, IsToChannel);
            bus.Subscribe<ConnectChannelMessage>(this, IsToChannel);
            bus.Subscribe<EnableChannelReconnectMessage>(this, IsToChannel);
            bus.Subscribe<DisableChannelReconnectMessage>(this, IsToChannel);
            bus.Subscribe<ReconnectChannelMessage>(this, IsToChannel);
            bus.Subscribe<ChangeChannelParametersMessage>(this, IsToChannel);
            bus.Subscribe<IgnoreDataMessage>(this, IsToChannel);
        }

        private readonly INamedStandaloneChannel connector;
        private readonly IBus bus;
        private readonly IProtoBufLittleEndianSerializer littleEndianSerializer;
        private readonly IProtoBufBigEndianSerializer bigEndianSerializer;

        /// <summary>
        /// Subclasses start forwarding bus messages of type T to the connector here and return
        /// this, so calls can be chained.
        /// </summary>
        public abstract BaseServerProxy Register<T>() where T : class;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Chooses the serializer from the connector's UseBigEndian flag at the moment of the call.
        /// If the matching serializer is missing, a fatal entry is logged and null is still
        /// returned.
        /// </summary>
        protected static IProtoBufSerializer GetSerializerForConnector(INamedStandaloneChannel connector, IProtoBufLittleEndianSerializer littleEndianSerializer, IProtoBufBigEndianSerializer bigEndianSerializer)
        {
            if (connector.UseBigEndian)
            {
                if (bigEndianSerializer == null)
                {
                    logger.Fatal("Big-endian connector {0} cannot be used - no serializer found", connector.Name);
                }

                return bigEndianSerializer;
            }

            if (littleEndianSerializer == null)
            {
                logger.Fatal("Little-endian connector {0} cannot be used - no serializer found", connector.Name);
            }

            return littleEndianSerializer;
        }

        /// <summary>
        /// Disposables added by subclasses through AddHandler; Dispose disposes them and then
        /// clears the list.
        /// </summary>
        private readonly IList<System.IDisposable> handlers = new List<System.IDisposable>();
        /// <summary>
        /// Starts unset and is set by FinishedInitialMessageRegistration; it is exposed as
        /// WorkFinishedEvent.
        /// </summary>
        private readonly ManualResetEvent handlersInstalledEvent = new ManualResetEvent(false);

        /// <summary>
        /// Disposes the registered handlers first, then removes the eight bus subscriptions using
        /// the same predicate that added them.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var listener in handlers)
            {
                listener.Dispose();
            }
            handlers.Clear();
            bus.Unsubscribe<RenameChannelMessage>(this, IsToChannel);
            bus.Unsubscribe<DisconnectChannelMessage>(this, IsToChannel);
            bus.Unsubscribe<ConnectChannelMessage>(this, IsToChannel);
            bus.Unsubscribe<EnableChannelReconnectMessage>(this, IsToChannel);
            bus.Unsubscribe<DisableChannelReconnectMessage>(this, IsToChannel);
            bus.Unsubscribe<ReconnectChannelMessage>(this, IsToChannel);
            bus.Unsubscribe<ChangeChannelParametersMessage>(this, IsToChannel);
            bus.Unsubscribe<IgnoreDataMessage>(this, IsToChannel);
        }

        protected abstract void OnMessageReceivedNamed(INamedClientChannel channel, byte[] message);

        /// <summary>
        /// Virtual so that a subclass can change the addressing rule; the default compares the
        /// headers against the connector's current name.
        /// </summary>
        protected virtual bool IsToChannel(IDictionary<string, string[]> headers)
        {
            return BusPredicates.IsTo(headers, connector.Name);
        }

        protected INamedStandaloneChannel Connector => connector;
        protected IBus Bus => bus;
        /// <summary>
        /// Recomputed on each access rather than stored, and null when the serializer for the
        /// current byte order was not supplied.
        /// </summary>
        protected IProtoBufSerializer Serializer => GetSerializerForConnector(connector, littleEndianSerializer, bigEndianSerializer);

        protected void AddHandler(IDisposable handler)
        {
            handlers.Add(handler);
        }

        /// <summary>
        /// Calls where state equals curState are ignored. States other than Connected, Disconnected
        /// and Connecting publish nothing. Each published message carries only a "from" header with
        /// the channel's name.
        /// </summary>
        private void OnStateChangedNamed(INamedClientChannel channel, ChannelState state, ChannelState curState)
        {
            if (state == curState)
            {
                return;
            }

            ConnectedMessage connectedMessage;
            if (curState == ChannelState.Connected)
            {
                connectedMessage = new ConnectedMessage()
                {
                    Name = channel.Name
                };
                bus.Send(connectedMessage, new Dictionary<string, string[]>()
                {
                    {
                        "from",
                        new string[1]{ channel.Name }
                    }
                });
             }
            else if (curState == ChannelState.Disconnected)
            {
                // DisconnectedMessage names the channel in ChannelName, while the connected and
                // connecting messages use Name.
                DisconnectedMessage disconnectedMessage = new DisconnectedMessage()
                {
                    ChannelName = channel.Name,
                };
                bus.Send(disconnectedMessage, new Dictionary<string, string[]>()
                {
                    {
                        "from",
                        new string[1]{ channel.Name }
                    }
                });
            }
            else if (curState == ChannelState.Connecting)
            {
                ConnectingMessage connectingMessage = new ConnectingMessage()
                {
                    Name = channel.Name
                };
                bus.Send(connectingMessage, new Dictionary<string, string[]>()
                {
                    {
                        "from",
                        new string[1]{ channel.Name }
                    }
                });
            }
        }

        /// <summary>
        /// Called once the subclass has registered its initial message types; a ManualResetEvent
        /// stays set, so repeated calls change nothing.
        /// </summary>
        public void FinishedInitialMessageRegistration()
        {
            handlersInstalledEvent.Set();
        }

        public void Handle(RenameChannelMessage message, IDictionary<string, string[]> headers)
        {
            // The new name is used from now on by IsToChannel and by the "from" header of state
            // messages, so later control messages must be addressed to it.
            connector.Name = message.NewName;
        }

        public void Handle(DisconnectChannelMessage message, IDictionary<string, string[]> headers)
        {
            connector.Close();
        }

        public void Handle(ConnectChannelMessage message, IDictionary<string, string[]> headers)
        {
            connector.Open();
        }

        public void Handle(EnableChannelReconnectMessage message, IDictionary<string, string[]> headers)
        {
            // Reads the first "to" header value for the log line, so the message is expected to
            // carry a "to" header.
            logger.Debug("[ServerProxy] Enabling reconnects for {0}", headers["to"][0]);
            connector.AutoReconnect = true;
        }

        public void Handle(DisableChannelReconnectMessage message, IDictionary<string, string[]> headers)
        {
            logger.Debug("[ServerProxy] Disabling reconnects for {0}", headers["to"][0]);
            connector.AutoReconnect = false;
        }

        public void Handle(ReconnectChannelMessage message, IDictionary<string, string[]> headers)
        {
            logger.Debug("[ServerProxy] Reconnecting {0} channel", headers["to"][0]);
            // With auto-reconnect on, the connector's own Reconnect is used; otherwise the channel
            // is closed and then opened, in that order.
            if (connector.AutoReconnect)
            {
                connector.Reconnect();
            }
            else
            {
                connector.Close();
                connector.Open();
            }
        }

        public void Handle(IgnoreDataMessage message, IDictionary<string, string[]> headers)
        {
            // A connector that does not implement IIgnorableChannel leaves this message without
            // effect.
            var ignorableChannel = connector as IIgnorableChannel;
            if(ignorableChannel == null)
                return;
            ignorableChannel.Ignore();
        }

        public ManualResetEvent WorkFinishedEvent => handlersInstalledEvent;

        public void Handle(ChangeChannelParametersMessage message, IDictionary<string, string[]> headers)
        {
            // Only updates the connector's settings and does not close or reopen it; Serializer
            // picks up the new byte order on its next access.
            connector.ConnectHost = message.ServerAddress;
            connector.ConnectPort = message.ServerPort;
            connector.SetUseBigEndian(message.UseBigEndian);
        }
    }
}
