/*
 * MarketEvent is a protobuf contract pairing a trade-schedule event type with the time it occurs,
 * plus a readable ToString.
 */
using ProtoBuf;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class MarketEvent
	{
		[ProtoMember(1)]
		public Jalvivex.Common.TradeSchedule.TradeScheduleEventType Type { get; set; }

		[ProtoMember(2)]
		public DateTime Time { get; set; }

		public override string ToString()
		{
			return $"Time:{Time}, Type: {Type}";
		}
	}
}
