/*
 * Describes one connection's session: its name, connection IP, server name, version, login state
 * and server product, as protobuf fields 1 to 6.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]    
    [ProtoBufMessage(MessageType.SessionState)]
    public class SessionState
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public string ConnectionIp { get; set; }

        [ProtoMember(3)]
        public string ServerName { get; set; }

        [ProtoMember(4)]
        public string Version { get; set; }

        [ProtoMember(5)]
        public bool IsLoggedIn { get; set; }

        [ProtoMember(6)]
        public ServerTypes ServerProduct { get; set; }

        /// <summary>
        /// Prints the fields in a different order from their declarations, with IsLoggedIn before
        /// ServerName. Match them by label when reading logs.
        /// </summary>
        public override string ToString()
        {
            return $"[name={Name}, ConnectionIp={ConnectionIp}, Version={Version}, IsLoggedIn={IsLoggedIn}, ServerName={ServerName}, ServerProduct={ServerProduct}]";
        }
    }
}
