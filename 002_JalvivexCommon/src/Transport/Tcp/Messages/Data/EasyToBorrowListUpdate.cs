/*
 * Protobuf message with a list of easy-to-borrow strings, an UploadDateTime and a RequestId.
 * Unlike the request's id, this one is not generated here.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data {
    [ProtoContract]
    [ProtoBufMessage(MessageType.EasyToBorrowListUpdate)]
    public class EasyToBorrowListUpdate {
        [ProtoMember(1)]
        public Guid RequestId { get; set; }
        /// <summary>
        /// The constructor leaves this list null until it is assigned.
        /// </summary>
        [ProtoMember(2)]
        public IList<string> EasyToBorrow { get; set; }
        [ProtoMember(3)]
        public DateTime UploadDateTime { get; set; }
        public EasyToBorrowListUpdate() { }
    }
}
