/*
 * Protobuf contract grouping lists of positions, orders and executions. Unlike most contracts
 * here, it has no ProtoBufMessage attribute and so no MessageType of its own.
 */
using System.Collections.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
	[ProtoContract]
	public class InitialPOE
	{
		[ProtoMember(1)]
		public List<Position> Positions { get; set; }

		[ProtoMember(2)]
		public List<Order> Orders { get; set; }

		[ProtoMember(3)]
		public List<Execution> Executions { get; set; }
	}
}
