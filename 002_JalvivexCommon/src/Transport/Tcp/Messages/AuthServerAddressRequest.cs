/*
 * Request message for the auth server address, mapped to its own protobuf message type, whose only
 * payload is a request id that every constructor call fills with a new Guid.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.AuthServerAddressRequest)]
    public class AuthServerAddressRequest : IRequestMessage
    {
        public AuthServerAddressRequest()
        {
            // Each instance starts with its own id, and the public setter on member 1 can replace
            // it.
            RequestId = Guid.NewGuid();
        }

        [ProtoMember(1)]
        public Guid RequestId { get; set; }
    }
}
