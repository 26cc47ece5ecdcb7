/*
 * Marks a message class whose body BaseProtoBufSerializer LZMA-compresses before writing.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class PackableMessageAttribute : Attribute
    {
    }
}
