/*
 * Protobuf response to a user info update that echoes the request id and the updated user's login,
 * with a result type and description. The two factory methods build it directly from the incoming
 * request.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.UpdateUserInfoResponse)]
	public class UpdateUserInfoResponse : IResponseMessage
	{
		[ProtoMember(1)]
		public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public RequestResultType ResultType { get; set; }

		[ProtoMember(3)]
		public LocalizedString ResultDescription { get; set; }

		[ProtoMember(4)]
		public string UserName { get; set; }

		public override string ToString()
		{
			return $"RequestId: {RequestId}, ResultType: {ResultType}, ResultDescription: {ResultDescription}, UserName: {UserName}";
		}

		/// <summary>
		/// Copies the request id and UserInfo.Login from the request and marks the result Failed
		/// with the given description; a null request or a null UserInfo throws
		/// NullReferenceException.
		/// </summary>
		public static UpdateUserInfoResponse CreateFailed(UpdateUserInfoRequest incoming, LocalizedString description)
		{
			return new UpdateUserInfoResponse
			{
				UserName = incoming.UserInfo.Login,
				ResultType = RequestResultType.Failed,
				ResultDescription = description,
				RequestId = incoming.RequestId,
			};
		}

		/// <summary>
		/// Works like CreateFailed but marks the result Succeded and leaves ResultDescription null.
		/// </summary>
		public static UpdateUserInfoResponse CreateSucceded(UpdateUserInfoRequest incoming)
		{
			return new UpdateUserInfoResponse
			{
				UserName = incoming.UserInfo.Login,
				ResultType = RequestResultType.Succeded,
				RequestId = incoming.RequestId,
			};
		}
	}
}
