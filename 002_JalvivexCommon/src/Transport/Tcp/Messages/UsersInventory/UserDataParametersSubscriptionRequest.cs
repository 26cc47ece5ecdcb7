/*
 * Protobuf request to subscribe to one user's data parameters for one segment, with the login and
 * segment id fixed at construction.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.UserDataParametersSubscriptionRequest)]
	public class UserDataParametersSubscriptionRequest: IRequestMessage
	{
		[ProtoMember(1)]
		readonly Guid requestId;

		[ProtoMember(2)]
		readonly string login;

		[ProtoMember(4)]
		readonly Guid segmentId;

		protected UserDataParametersSubscriptionRequest()
		{
		}

		public UserDataParametersSubscriptionRequest(string login, Guid segmentId)
		{
			// Each instance built with this constructor gets a new random request id; callers
			// cannot supply their own.
			this.requestId= Guid.NewGuid();
			this.login= login;
			this.segmentId = segmentId;
		}

		public Guid RequestId
		{
			get { return requestId; }
		}

		public string Login
		{
			get { return login; }
		}
		
		public Guid SegmentId
		{
			get { return segmentId; }
		}

		public override string ToString()
		{
			return $"RequestId: {RequestId}, Login: {Login}, SegmentId: {segmentId}";
		}
	}
}
