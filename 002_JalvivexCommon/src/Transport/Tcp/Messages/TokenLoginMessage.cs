/*
 * Login message that carries only a trading mode and a JWT, as protobuf fields 2 and 3.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]    
    [ProtoBufMessage(MessageType.TokenLogin)]
    public class TokenLoginMessage 
    {
        /// <summary>
        /// Leaves both fields at their defaults and gives the serializer a way to create instances.
        /// </summary>
        public TokenLoginMessage()
        { }

        /// <summary>
        /// Stores the token as given, with no check for null or empty input.
        /// </summary>
        public TokenLoginMessage(TradingMode mode, string jwtToken)
        {
            Mode = mode;
            JwtToken = jwtToken;
        }

        /// <summary>
        /// Mode whether to login
        /// </summary>
        [ProtoMember(2)]
        public TradingMode Mode { get; set; }

        /// <summary>
        /// User JWT token
        /// </summary>
        [ProtoMember(3)]
        public string JwtToken { get; set; }
    }
}
