/*
 * Forwards bus messages of type T to one client channel as protobuf bytes. The serializer is
 * fetched through a delegate for every message, so the creating proxy can change byte order
 * without replacing the handler.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    using NLog;

    class ProxyHandler<T> : BaseProxyHandler<T> where T : class
    {
        private readonly Func<IProtoBufSerializer> serializer;
        private readonly INamedClientChannel channel;
        private readonly Logger logger;

        public ProxyHandler(Func<IProtoBufSerializer> serializer, INamedClientChannel channel, IBus bus, Predicate<IDictionary<string, string[]>> condition)
            : base(bus, condition)
        {
            this.serializer = serializer;
            this.channel = channel;
            logger = LogManager.GetCurrentClassLogger();
        }

        public override void Handle(T message, IDictionary<string, string[]> headers)
        {
            // Serialization runs outside the try, so its exceptions reach the caller.
            var bytes = serializer().Serialize(message);
            try
            {
                channel.Send(bytes);
            }
            catch (System.InvalidOperationException e)
            {
                // Only the closed-socket case is swallowed and logged at Trace; any other
                // InvalidOperationException is rethrown with its stack intact.
                if (e.IsCantSendDataToClosedSocket())
                {
                    logger.Trace(e, "Unable to send {0} message ({1}) to {2}", typeof(T).Name, message, channel.Name);
                }
                else
                {
                    throw;
                }
            }
        }

    }
}
