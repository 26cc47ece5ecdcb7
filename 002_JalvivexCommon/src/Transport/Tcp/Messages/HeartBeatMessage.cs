/*
 * Protobuf heartbeat carrying a client timestamp and a server timestamp. Both are plain DateTime
 * values and are not converted here.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.HeartBeat)]
    [ProtoContract]
    public class HeartBeatMessage
	{
		[ProtoMember(1)]
		public DateTime ClientDateTime { get; set; }
		[ProtoMember(2)]
		public DateTime ServerDateTime { get; set; }
	}
}
