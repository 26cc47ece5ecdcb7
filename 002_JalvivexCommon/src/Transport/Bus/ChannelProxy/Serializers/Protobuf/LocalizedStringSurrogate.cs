/*
 * Protobuf surrogate that carries a LocalizedString as its JSON text in a single string field.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using Jalvivex.Common.Utils;

    using ProtoBuf;

    [ProtoContract]
    public class LocalizedStringSurrogate
    {
        [ProtoMember(1)]
        public string Serialized { get; set; }

        public static implicit operator LocalizedStringSurrogate(LocalizedString value)
        {
            return new LocalizedStringSurrogate { Serialized = LocalizedString.ToJson(value) };
        }

        public static implicit operator LocalizedString(LocalizedStringSurrogate value)
        {
            // A null surrogate converts back to null; the other direction hands the value straight
            // to ToJson.
            return value == null ? null : LocalizedString.FromJson(value.Serialized);
        }
    }
}
