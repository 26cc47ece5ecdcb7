/*
 * Protobuf message rejecting a connection, carrying a ConnectionFailure reason and an optional
 * localized message. Callers can construct it with neither, the reason only, or both, and ToString
 * prints both inside brackets.
 */
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.ConnectionReject)]
    [ProtoContract]
    public class ConnectionReject
	{
        [ProtoMember(1)]
        public ConnectionFailure ConnectionFailure { get; set; }
		[ProtoMember(2)]
        public LocalizedString Message { get; set; }

	    public ConnectionReject()
	    {
	    }

	    /// <summary>
	    /// Message stays null on this path.
	    /// </summary>
	    public ConnectionReject(ConnectionFailure cf)
	    {
	        ConnectionFailure = cf;
	    }

        public ConnectionReject(ConnectionFailure cf, LocalizedString mes)
        {
            ConnectionFailure = cf;
            Message = mes;
        }

	    public override string ToString()
	    {
	        return $"[Failure={ConnectionFailure};Message={Message}]";
	    }
	}
}
