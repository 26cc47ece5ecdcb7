/*
 * Protobuf response to a manager parameters request. It carries the request id, a result type and
 * a localized description, along with the manager login and that manager's user logins.
 */
using System;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.ManagerParams
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.ManagerParametersSnapshot)]
	public class ManagerParametersSnapshot : IResponseMessage
	{
		[ProtoMember(1)]
		public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public RequestResultType ResultType { get; set; }

		[ProtoMember(3)]
		public LocalizedString ResultDescription { get; set; }

		[ProtoMember(4)]
		public string ManagerLogin { get; set; }

		[ProtoMember(5)]
		public string[] ManagedUsers { get; set; }

		public override string ToString()
		{
			// Users are joined with commas and no spaces; a null array prints as an empty part
			// rather than throwing.
			return
				$"RequestId: {RequestId}, ManagerLogin: {ManagerLogin}, ManagedUsers: {(ManagedUsers == null ? null : string.Join(",", ManagedUsers))}";
		}
	}
}
