/*
 * Protobuf message for a trader's position in one symbol, marked bus-optional. Qnty is signed:
 * positive means long, negative means short, zero means flat. AvgPrice is the absolute value of
 * AggregatedExecutions divided by Qnty. Unrealized has no ProtoMember, so it is not serialized.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.Position)]
    [Jalvivex.Common.Transport.Bus.BusOptional]
	public class Position : BaseSymbolRelatedMessage, IReadonlyPosition, ISegmentRelated, ISegmentMarketAndTraderRelated
	{
		[ProtoMember(1)]
		public override string Symbol { get; set; }

		[ProtoMember(2)]
		public double AggregatedExecutions { get; set; }

		[ProtoMember(3)]
		public long Qnty { get; set; }

		[ProtoMember(4)]
		public double RealizedGross { get; set; }

		[ProtoMember(5)]
		public DateTime UpdateTime { get; set; }

		[ProtoMember(6)]
		public string TraderId { get; set; }

		[ProtoMember(7)]
		public long TotalQty { get; set; }

		public PositionSide PositionSide
		{
			get
			{
				if (Qnty > 0)
					return PositionSide.Long;
				if (Qnty < 0)
					return PositionSide.Short;
				return PositionSide.Flat;
			}
		}
		
		public double AvgPrice
		{
			get
			{
				if (Qnty == 0)
					return 0;
				// AggregatedExecutions -1500 over Qnty -100 gives 15; the zero check makes a flat
				// position report 0 rather than infinity or NaN.
				return Math.Abs(AggregatedExecutions/Qnty);
			}
		}

		[ProtoMember(8)]
		public double Fees { get; set; }

		[ProtoMember(9)]
		public double Best { get; set; }
		
		/// <summary>
		/// Tags 10 and 11 keep these properties in the wire format.
		/// </summary>
		[Obsolete("unused")]
		[ProtoMember(10)]
		public MajorMarkets ListingExchange { get; set; }
		
		[Obsolete("unused")]
		[ProtoMember(11)]
		public Currencies Currency { get; set; }

		[ProtoMember(12)]
		public double UsedBuyingPower { get; set; }
		
		[ProtoMember(13)]
		public Guid SegmentId { get; set; }
		/// <summary>
		/// Without a ProtoMember this value does not survive a protobuf round trip.
		/// </summary>
		public double Unrealized { get; set; }

		/// <summary>
		/// TraderId is followed by ";", the other fields by ":"; closePrice and market come from
		/// the caller.
		/// </summary>
		public string ToString(double closePrice, string market)
		{
			return $"{TraderId};{Symbol}:{AvgPrice:#0.####}:{Qnty}:{RealizedGross:#0.##}:{AggregatedExecutions:#0.##}:{closePrice:#0.####}:{market}";
		}

		public override string ToString()
		{
			return $"{TraderId}:{Symbol}:Qnty={Qnty}:AvgPrice={AvgPrice:#0.####}:RealizedGross={RealizedGross:#0.####}:AggregatedExecutions={AggregatedExecutions:#0.##}:Unrealized={Unrealized:#0.####}:Fees={Fees}";
		}

        public Position Clone()
        {
            // A shallow copy, but every field is a value type or a string, so the copy stands
            // apart; the cached market is copied too.
            return (Position)this.MemberwiseClone();
        }
	}
}
