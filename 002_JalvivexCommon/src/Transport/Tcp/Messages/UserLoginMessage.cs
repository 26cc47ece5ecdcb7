/*
 * Client login message carrying the product, client version and trading mode. It also carries the
 * OS, runtime and BIOS details of the client machine and a JWT, as protobuf fields 3 to 11.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]    
    [ProtoBufMessage(MessageType.UserLogin)]
    public class UserLoginMessage
    {
        /// <summary>
        ///     Client Information about client configuration
        /// </summary>
        [ProtoMember(3)]
        public Product Product { get; set; }

        /// <summary>
        /// Client version
        /// </summary>
        [ProtoMember(4)]
        public string VerInfo { get; set; }

        /// <summary>
        ///     Mode whether to login
        /// </summary>
        [ProtoMember(5)]
        public TradingMode Mode { get; set; }

        /// <summary>
        /// Fields 6 to 10 are plain strings and a flag with no validation here. The receiver gets
        /// whatever the client filled in, or null and false when unset.
        /// </summary>
        [ProtoMember(6)]
        public string WindowsVersion { get; set; }

        [ProtoMember(7)]
        public bool Is64BitOs { get; set; }

        [ProtoMember(8)]
        public string ClrVersion { get; set; }

        [ProtoMember(9)]
        public string DotNetVersion { get; set; }

        [ProtoMember(10)]
        public string BiosVersion { get; set; }

        /// <summary>
        /// User JWT token
        /// </summary>
        [ProtoMember(11)]
        public string JwtToken { get; set; }
    }
}
