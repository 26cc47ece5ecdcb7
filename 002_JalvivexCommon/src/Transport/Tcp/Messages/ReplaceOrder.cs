/*
 * Asks to replace an existing order, identified by OldId, with NewOrder. The two travel as
 * protobuf fields 1 and 3.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.ReplaceOrder)]
    public class ReplaceOrder
    {
        [ProtoMember(1)]
        public Order NewOrder { get; set; }

        [ProtoMember(3)]
        public string OldId { get; set; }

        /// <summary>
        /// A null NewOrder prints as an empty value.
        /// </summary>
        public override string ToString()
        {
            return $"[OldOrderId: {OldId}, NewOrder: {NewOrder}]";
        }
    }
}
