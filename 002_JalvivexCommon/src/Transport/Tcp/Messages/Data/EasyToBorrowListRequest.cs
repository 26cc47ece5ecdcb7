/*
 * Protobuf request that carries an UpdateDateTime. Each new instance gets a fresh RequestId from
 * its constructor, which the setter can still replace.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.EasyToBorrowListRequest)]
    public class EasyToBorrowListRequest 
    {
        [ProtoMember(1)]
        public Guid RequestId { get; set; }
        [ProtoMember(2)]
        public DateTime UpdateDateTime { get; set; }
        public EasyToBorrowListRequest() {
            RequestId = Guid.NewGuid();
        }
    }
}
