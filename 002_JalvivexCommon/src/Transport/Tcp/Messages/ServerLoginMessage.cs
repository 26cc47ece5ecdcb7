using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    ///     Message for configurator to server login
    /// </summary>
    [ProtoContract]
    [ProtoBufMessage(MessageType.ServerLogin)]
    public class ServerLoginMessage
    {
        /// <summary>
        /// Credentials are sent as plain strings inside the message body.
        /// </summary>
        [ProtoMember(1)]
        public string Login { get; set; }

        [ProtoMember(2)]
        public string Password { get; set; }

        /// <summary>
        /// The kind of server that is logging in.
        /// </summary>
        [ProtoMember(3)]
        public ServerTypes Product { get; set; }

        /// <summary>
        ///     Optional field, may be used for checking configuration version
        /// </summary>
        [ProtoMember(4)]
        public string Version { get; set; }
    }
}
