/*
 * Asks for one user's info to be updated: the constructor creates a new request id, and both that
 * id and the ImmutableUserInfo payload have public setters serialized under tags 1 and 4.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.UpdateUserInfoRequest)]
	public class UpdateUserInfoRequest : IRequestMessage
	{
        public UpdateUserInfoRequest()
        {
            RequestId = Guid.NewGuid();
        }

		[ProtoMember(1)]
		public Guid RequestId { get; set; }

	    [ProtoMember(4)]
	    public ImmutableUserInfo UserInfo { get; set; }
	}
}
