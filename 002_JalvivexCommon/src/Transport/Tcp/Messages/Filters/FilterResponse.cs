using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Filters
{
	/// <summary>
	/// Filter values for one symbol in reply to a subscription.
	/// </summary>
	[ProtoContract]
	[ProtoBufMessage(MessageType.FilterResponse)]
	public class FilterResponse
	{
		/// <summary>
		/// Id of the initiating request
		/// </summary>
		[ProtoMember(1)]
		public Guid RequestId { get; set; }

		/// <summary>
		/// Composition of the actual parameters
		/// </summary>
		[ProtoMember(2)]
		public Dictionary<FilterParameter, decimal> Values { get; set; }

		/// <summary>
		/// Symbol the parameters are relevant for
		/// </summary>
		[ProtoMember(3)]
		public string Symbol { get; set; }

		public override string ToString()
		{
			return $"RequestId: {RequestId}, Values.Count: {(Values != null? Values.Count.ToString() : "undefined")}, Symbol: {Symbol}";
		}
	}
}
