using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    ///     Message for server informing client about server time
    /// </summary>
    [ProtoContract]
    [ProtoBufMessage(MessageType.ServerTime)]
    public class ServerTimeMessage
    {
        /// <summary>
        /// Sent as a bare DateTime, so the receiver has to agree on how its Kind is read.
        /// </summary>
        [ProtoMember(1)]
        public DateTime ServerDateTime { get; set; }
    }
}
