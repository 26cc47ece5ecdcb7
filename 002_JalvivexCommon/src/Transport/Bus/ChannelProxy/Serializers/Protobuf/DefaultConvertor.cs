/*
 * Converts between MessageType values and the 16-bit id in the serializer's two-byte prefix using
 * plain casts; there are no range checks.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using Jalvivex.Common.Transport.Tcp.Messages.Meta;

    public class DefaultConvertor : IMessageTypeConvertor<MessageType>
    {
        public MessageType Parse(short value)
        {
            return (MessageType)value;
        }

        public short Format(MessageType value)
        {
            return (short)value;
        }
    }
}
