/*
 * Protobuf snapshot holding a list of NYSEImbalanceUpdate entries. Like the history chart reply,
 * it is marked PackableMessage.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.ImbalanceSnapShot)]
	[ProtoContract]
	[PackableMessage]
	public class ImbalanceSnapShot
	{
		[ProtoMember(1)]
		public List<NYSEImbalanceUpdate> ImbSet {get; set; }
	}
}
