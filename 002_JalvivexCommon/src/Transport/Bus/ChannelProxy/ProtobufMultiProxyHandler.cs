/*
 * Sends one bus message of type T to every client channel that
 * BaseConnectionAcceptorProxy.GetChannelsByHeaders selects from its headers. The message is
 * serialized lazily, at most once per byte order, and those bytes are reused across channels.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using NLog;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    public class ProtobufMultiProxyHandler<T> : IMessageHandler<T>
    {
        public ProtobufMultiProxyHandler(
            IProtoBufLittleEndianSerializer littleEndianSerializer,
            IProtoBufBigEndianSerializer bigEndianSerializer,
            INamedChannelManager acceptor)
        {
            this.littleEndianSerializer = littleEndianSerializer;
            this.bigEndianSerializer = bigEndianSerializer;
            this.acceptor = acceptor;
        }

        private readonly IProtoBufLittleEndianSerializer littleEndianSerializer;
        private readonly IProtoBufBigEndianSerializer bigEndianSerializer;
        private readonly INamedChannelManager acceptor;

        readonly static Logger logger = LogManager.GetCurrentClassLogger();

        public void Handle(T message, IDictionary<string, string[]> headers)
        {
            var channels = BaseConnectionAcceptorProxy.GetChannelsByHeaders(acceptor, headers);
            // serialized1 holds little-endian bytes and serialized2 big-endian bytes; each stays
            // null until a channel of that order is reached. Example: channels L1, B1, L2 cause
            // one little-endian and one big-endian Serialize call, and L2 reuses L1's bytes.
            byte[] serialized1 = null;
            byte[] serialized2 = null;

            foreach (var channel in channels)
            {
                byte[] forSend;

                if (channel.UseBigEndian)
                {
                    if (serialized2 == null)
                    {
                        if (bigEndianSerializer == null)
                        {
                            logger.Error("Can't serialize {0} message for big-endian channel {1} - serializer not found", typeof(T).Name, channel.Name);
                            // Returns from the whole method, so channels later in the enumeration
                            // get nothing, while earlier channels have already been sent the
                            // message.
                            return;
                        }

                        serialized2 = bigEndianSerializer.Serialize(message);
                    }

                    forSend = serialized2;
                }
                else
                {
                    if (serialized1 == null)
                    {
                        if (littleEndianSerializer == null)
                        {
                            logger.Error("Can't serialize {0} message for little-endian channel {1} - serializer not found", typeof(T).Name, channel.Name);
                            return;
                        }

                        serialized1 = littleEndianSerializer.Serialize(message);
                    }

                    forSend = serialized1;
                }

                // A null result from Serialize skips this channel, and the next channel with the
                // same byte order then tries serializing again.
                if (forSend != null)
                {
                    try
                    {
                        channel.Send(forSend);
                    }
                    catch (System.InvalidOperationException)
                    {
                        // An InvalidOperationException on send is treated as a closed channel: it
                        // is logged at Info and the loop moves on to the next channel.
                        logger.Info("Message {0} ignored because channel {1} is closed", typeof(T).Name, channel.Name);
                    }
                }
            }
        }
    }
}
