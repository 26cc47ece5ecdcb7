/*
 * Builds and reads Container frames that carry length prefixes. PackMessage writes the message
 * with a fixed 32-bit length prefix and stores those bytes as the container body, with the id
 * taken from ProtoBufMessageAttribute. It then writes the container with its own fixed 32-bit
 * prefix.
 */
using System;
using System.IO;

using ProtoBuf;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    public static class Packer<TMessageTypeEnum>
    {
        public static byte[] PackMessage<TMessage>(TMessage message)
        {
            // Checks the static type TMessage, not the runtime type, and does not look at
            // inherited attributes.
            var attributes = typeof(TMessage).GetCustomAttributes(typeof(ProtoBufMessageAttribute), false);
            if (attributes.Length < 1)
            {
                throw new InvalidOperationException("Packer can only pack messages with ProtoBufMessageAttribute");
            }

            var container = new Container<TMessageTypeEnum>();
            var ms = new MemoryStream();

            Serializer.SerializeWithLengthPrefix(ms, message, PrefixStyle.Fixed32);

            container.Body = ms.ToArray();
            // The attribute value must be castable to TMessageTypeEnum, otherwise this cast
            // throws.
            container.Type = (TMessageTypeEnum)((ProtoBufMessageAttribute)attributes[0]).Type;

            return PackContainer(container);
        }

        private static byte[] PackContainer(Container<TMessageTypeEnum> cont)
        {
            var stream = new MemoryStream();
            Serializer.SerializeWithLengthPrefix(stream, cont, PrefixStyle.Fixed32);

            return stream.ToArray();
        }

        /// <summary>
        /// Returns only the container; its Body still holds the inner length-prefixed message.
        /// </summary>
        public static Container<TMessageTypeEnum> UnpackMessage(byte[] bytes)
        {
            var stream = new MemoryStream(bytes);
            return Serializer.DeserializeWithLengthPrefix<Container<TMessageTypeEnum>>(stream, PrefixStyle.Fixed32);
        }
    }
}
