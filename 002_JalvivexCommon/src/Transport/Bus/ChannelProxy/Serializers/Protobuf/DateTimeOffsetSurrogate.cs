/*
 * Protobuf surrogate for DateTimeOffset, installed by ProtobufSetup. It stores the clock time at
 * the offset and the offset itself as two fields, and the implicit operators rebuild the value
 * from them.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System;

    using ProtoBuf;

    [ProtoContract]
    public class DateTimeOffsetSurrogate
    {
        [ProtoMember(1)]
        public DateTime DateTime { get; set; }

        [ProtoMember(2)]
        public TimeSpan Offset { get; set; }

        public static implicit operator DateTimeOffsetSurrogate(DateTimeOffset value)
        {
            return new DateTimeOffsetSurrogate { DateTime = value.DateTime, Offset = value.Offset };
        }

        public static implicit operator DateTimeOffset(DateTimeOffsetSurrogate value)
        {
            return new DateTimeOffset(value.DateTime, value.Offset);
        }
    }
}
