/*
 * Protobuf message naming a symbol and a data type. Its ProtoBufMessage attribute uses
 * MessageType.GetQuoteSnapshot rather than a name matching the class.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.GetQuoteSnapshot)]
    [ProtoContract]
    public class ForceUpdateQuoteSnapShot : BaseSymbolRelatedMessage
    {
        [ProtoMember(1)]
        public override string Symbol { get; set; }
        [ProtoMember(2)]
        public DataTypes DataType { get; set; }

        public override string ToString() { return $"Symbol={Symbol};DataType={DataType}"; }
    }
}
