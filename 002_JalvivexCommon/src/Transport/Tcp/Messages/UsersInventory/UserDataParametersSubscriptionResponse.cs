/*
 * Protobuf response to a data parameters subscription that carries the request id and, optionally,
 * the user's data parameters. The inherited result properties are marked obsolete. Reading either
 * one throws NotSupportedException, and setting either one throws InvalidOperationException.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.UserDataParametersSubscriptionResponse)]
	public class UserDataParametersSubscriptionResponse: IResponseMessage
	{
		[ProtoMember(1)]
		readonly Guid requestId;

		[ProtoMember(2)]
		readonly ImmutableDataParameters dataParameters;

		protected UserDataParametersSubscriptionResponse()
		{
		}
		
		/// <summary>
		/// Leaves DataParameters null, which ToString prints as empty brackets: "DataParameters:
		/// []".
		/// </summary>
		public UserDataParametersSubscriptionResponse(Guid requestId)
		{
			this.requestId = requestId;
		}

		public UserDataParametersSubscriptionResponse(Guid requestId, ImmutableDataParameters dataParameters)
		{
			this.requestId = requestId;
			this.dataParameters = dataParameters;
		}

		public Guid RequestId
		{
			get { return requestId; }
		}

		/// <summary>
		/// Code that reads ResultType or ResultDescription through IResponseMessage gets an
		/// exception here, so such callers have to treat this type separately.
		/// </summary>
		[Obsolete("redundant inherited property")]
		public RequestResultType ResultType
		{
			get { throw new NotSupportedException("property is obsolete"); }
			set { throw new InvalidOperationException("class is immutable"); }
		}

		[Obsolete("redundant inherited property")]
		public LocalizedString ResultDescription
		{
			get { throw new NotSupportedException("property is obsolete"); }
			set { throw new InvalidOperationException("class is immutable"); }
		}

		public ImmutableDataParameters DataParameters
		{
			get { return dataParameters; }
		}

		public override string ToString()
		{
			return $"RequestId: {RequestId}, DataParameters: [{DataParameters}]";
		}
	}
}
