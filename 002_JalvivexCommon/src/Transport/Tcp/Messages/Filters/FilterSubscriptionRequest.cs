/*
 * Protobuf message that asks for a filter subscription. It sends a value range for each filter
 * parameter, the filter event types of interest and the parameters wanted in responses, all tied
 * to one request id.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Filters
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.FilterSubscriprionRequest)]
	public class FilterSubscriptionRequest
	{
		[ProtoMember(1)]
		public Guid RequestId { get; set; }

		[ProtoMember(2)]
		public Dictionary<FilterParameter, ParameterRange> Parameters { get; set; }

		[ProtoMember(3)]
		public List<FilterEventType> FilterEvents { get; set; }

		[ProtoMember(4)]
		public List<FilterParameter> ResponseFields { get; set; }

		public override string ToString()
		{
			// A collection that was never set prints as "undefined" instead of a count, so logging
			// a partly filled request does not throw.
			return $"RequestId: {RequestId}, Parameters.Count: {(Parameters != null? Parameters.Count.ToString() : "undefined")}, FilterEvents.Count: {(FilterEvents != null? FilterEvents.Count.ToString() : "undefined")}, ResponseFields.Count: {(ResponseFields != null? ResponseFields.Count.ToString() : "undefined")}";
		}
	}
}
