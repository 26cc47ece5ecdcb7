/*
 * Keeps the inherited time service's server-time difference current by passing it the server
 * timestamps carried by heartbeats and server time messages. Start subscribes to heartbeats only
 * from the server manager channel, but to server time messages on any channel. Stop removes the
 * same subscriptions, so the two should be called in pairs.
 */
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using NLog;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Time
{
    public class ClientApiTimeService: SimpleTimeService, IMessageHandler<HeartBeatMessage>, IMessageHandler<ServerTimeMessage>
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IBus bus;

        public ClientApiTimeService(IBus bus)
        {
            this.bus = bus;
        }

        public void Start()
        {
            bus.Subscribe<HeartBeatMessage>(this, ChannelNames.IsFromServerManager);
            bus.Subscribe<ServerTimeMessage>(this);
        }

        public void Stop()
        {
            bus.Unsubscribe<HeartBeatMessage>(this, ChannelNames.IsFromServerManager);
            bus.Unsubscribe<ServerTimeMessage>(this);
        }

        public void Handle(HeartBeatMessage message, IDictionary<string, string[]> headers)
        {
            // Expects a from header with at least one value; its first entry names the sender in
            // the log.
            logger.Debug("Heartbeat message arrived from {0} with local time {1} and server time {2}", headers["from"][0], message.ClientDateTime, message.ServerDateTime);
            UpdateDiff(message.ServerDateTime);
        }

        public void Handle(ServerTimeMessage message, IDictionary<string, string[]> headers)
        {
            logger.Debug("Server time is {0}", message.ServerDateTime);
            UpdateDiff(message.ServerDateTime);
        }
    }
}
