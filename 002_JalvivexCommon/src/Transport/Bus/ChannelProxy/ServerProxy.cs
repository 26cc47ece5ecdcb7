/*
 * Concrete server proxy that moves protobuf messages between the bus and its single connector.
 * Types registered through Register<T> are sent by a ProxyHandler whose serializer delegate reads
 * the base Serializer. Incoming bytes are decoded and published with headers taken from a
 * HeadersCache.
 */
using Jalvivex.Common.Sequencing;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using NLog;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    [PartOfSequence("HS connector preinit")]
    [PartOfSequence("SM connector preinit")]
    [PartOfSequence("DS connector preinit")]
    public class ServerProxy : BaseServerProxy
    {
        public ServerProxy(
            INamedStandaloneChannel connector,
            IBus bus,
            IProtoBufLittleEndianSerializer littleEndianSerializer,
            IProtoBufBigEndianSerializer bigEndianSerializer)
            : base(connector, bus, littleEndianSerializer, bigEndianSerializer)
        {
            headersCache = new HeadersCache();
        }

        private readonly HeadersCache headersCache;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public override BaseServerProxy Register<T>()
        {
            // The handler is kept through AddHandler so that the base Dispose disposes it, and
            // IsToChannel limits it to bus messages addressed to this connector.
            AddHandler(new ProxyHandler<T>(
                () => Serializer,
                Connector,
                Bus,
                IsToChannel));

            return this;
        }

        protected override void OnMessageReceivedNamed(INamedClientChannel channel, byte[] message)
        {
            try
            {
                // Uses the serializer for the byte order the connector has now.
                object result = Serializer.Deserialize(message);
                // The cache is keyed by the channel's name at arrival, so after a rename, new
                // entries are built under the new name.
                var headers = headersCache.Get(channel.Name, result);
                Bus.SendObject(result, headers);
            }
            catch (UnknownMessageTypeException e)
            {
                logger.Warn(e, "Cannot deserialize incoming message for channel {0}", channel.Name);
            }
            catch (DeserializationException e)
            {
                // Both of these decode failures are logged and the message is dropped; any other
                // exception, including one from Bus.SendObject, leaves the method.
                logger.Warn(e, "Cannot deserialize incoming message. Ignored.");                
            }
        }
    }
}
