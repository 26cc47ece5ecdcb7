/*
 * MarketScheduleResponse is a bus message that returns the list of schedule events for one market,
 * matched by a Guid RequestId.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.MarketScheduleResponse)]
	public class MarketScheduleResponse : IMarketRelated
	{
		[ProtoMember(1)]
		public List<MarketEvent> Events { get; set; }

		[ProtoMember(2)]
		public MajorMarkets Market { get; set; }

		[ProtoMember(3)]
		public Guid RequestId { get; set; }

		/// <summary>
		/// A null Events list prints as empty; each event uses MarketEvent.ToString and the events
		/// are joined with commas.
		/// </summary>
		public override string ToString()
		{
			return $"{"RequestId"}: {RequestId}, {"Market"}: {Market}, {"Events"}: {string.Join(",", Events ?? new List<MarketEvent>())}";
		}
	}
}
