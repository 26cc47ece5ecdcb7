/*
 * Sends the login parameters of several servers, as ServerParams entries, in one protobuf message.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.ServerDatabaseSync)]
    public class ServerDatabaseSync
    {
        [ProtoMember(1)]
        public List<ServerParams> Servers { get; set; }
    }
}
