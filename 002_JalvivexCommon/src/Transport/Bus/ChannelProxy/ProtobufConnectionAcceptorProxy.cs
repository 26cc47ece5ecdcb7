/*
 * Connects a channel manager that accepts many client channels to the bus using protobuf. Each
 * incoming byte array is decoded with the serializer that matches the byte order of the client
 * channel it came from. The result is published with a "from" header naming that channel.
 * Register<T> subscribes a ProtobufMultiProxyHandler that serializes outgoing messages of type T
 * for the channels selected by the headers.
 */
using System.Collections.Generic;
using Jalvivex.Common.Sequencing;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using NLog;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    [PartOfSequence("Connection acceptor preinit")]
    public class ProtobufConnectionAcceptorProxy : BaseConnectionAcceptorProxy
    {
        public ProtobufConnectionAcceptorProxy(
            INamedChannelManager connectionAcceptor,
            IBus bus,
            IProtoBufLittleEndianSerializer littleEndianSerializer,
            IProtoBufBigEndianSerializer bigEndianSerializer)
            : base(connectionAcceptor, bus, "Connection acceptor preinit")
        {
            this.littleEndianSerializer = littleEndianSerializer;
            this.bigEndianSerializer = bigEndianSerializer;

            // The serializer fields are assigned before Start is called, so any work that Start
            // sets off sees them.
            Start();
        }

        private readonly IProtoBufLittleEndianSerializer littleEndianSerializer;
        private readonly IProtoBufBigEndianSerializer bigEndianSerializer;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public override IConnectionAcceptorProxy Register<T>()
        {
            var handler = new ProtobufMultiProxyHandler<T>(
                littleEndianSerializer, 
                bigEndianSerializer, 
                Acceptor);

            // The subscription is filtered by the base class's CheckApplicable, and this returns
            // the proxy so calls can be chained.
            Bus.Subscribe(handler, CheckApplicable);

            return this;
        }

        protected override void OnMessageReceivedNamed(INamedClientChannel channel, byte[] message)
        {
            try
            {
                object result;

                // Byte order is taken from each client channel, so clients with different orders
                // can be served at the same time. If the deserializer is missing, the message is
                // dropped after an error is logged.
                if (channel.UseBigEndian)
                {
                    if (bigEndianSerializer == null)
                    {
                        logger.Error("Can't deserialize message from big-endian channel {0} - deserializer not found", channel.Name);
                        return;
                    }
                    
                    result = bigEndianSerializer.Deserialize(message);
                }
                else
                {
                    if (littleEndianSerializer == null)
                    {
                        logger.Error("Can't deserialize message from little-endian channel {0} - deserializer not found", channel.Name);
                        return;
                    }

                    result = littleEndianSerializer.Deserialize(message);
                }

                // Only a "from" header is added, unlike ServerProxy, which also attaches market
                // and trader headers.
                Bus.SendObject(result, new Dictionary<string, string[]>() {
                    {"from", new []{ channel.Name }}
                });
            }
            catch (UnknownMessageTypeException e)
            {
                // Only unknown message types are caught here; other exceptions from decoding or
                // from Bus.SendObject leave this method.
                logger.Warn(e, "Cannot deserialize incoming message for channel {0}", channel.Name);
            }
        }
    }
}
