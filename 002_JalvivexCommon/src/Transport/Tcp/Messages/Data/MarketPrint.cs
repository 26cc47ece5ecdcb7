/*
 * MarketPrint is a bus message for a single trade print, carrying price, size, time, exchange,
 * cumulative volume and the open, high, low and close. It derives its change from the open, and it
 * exposes its time both as the exchange timestamp and converted to UTC using the inherited market.
 * Serialized and CreatedAtTicks have no ProtoMember attribute, so they are not included in the
 * protobuf payload.
 */
using ProtoBuf;
using System;
using Jalvivex.Common.Time;
using Jalvivex.Common.Data;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.Tracking;
using Jalvivex.Common.MarketDateTime;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.MarketPrint)]
	public class MarketPrint : BaseSymbolRelatedMessage, ICloneable, ITrackableMessage, IExchangeTimestamped, ISymbolAndMarketRelated, IMarketRelated, ISymbolRelated, ISerializedMessageContainer, ITimeRelated, IConditionContainer
	{
		[ProtoMember(1)]
		public double Price { get; set; }

		[ProtoMember(2)]
		public long Size { get; set; }

		[ProtoMember(3)]
		public DateTime Time { get; set; }

		[ProtoMember(4)]
		public Exchange Exchange { get; set; }

		[ProtoMember(5)]
		public long Volume { get; set; }

		[ProtoMember(6)]
		public double High { get; set; }

		[ProtoMember(7)]
		public double Low { get; set; }

		[ProtoMember(8)]
		public double Open { get; set; }

		[ProtoMember(9)]
		public double Close { get; set; }

		[ProtoMember(10)]
		public override string Symbol { get; set; }

		[ProtoMember(12)]
		public HitType Hit { get; set; }

		[ProtoMember(13)]
		public string Condition { get; set; }

		[ProtoMember(14)]
		public bool DoesUpdateLastPrice { get; set; }

		/// <summary>
		/// Returns 0 when either Open or Price is exactly zero, so missing values do not produce a
		/// misleading change.
		/// </summary>
		public double NetChangeFromOpen
		{
			get
			{
				if (Math.Abs(Open - 0.0) > double.Epsilon && Math.Abs(Price - 0.0) > double.Epsilon)
				{
					return Price - Open;
				}
				return 0.0;
			}
		}

		/// <summary>
		/// Returns a fraction rather than a percentage, for example Open 50 and Price 51 give 0.02;
		/// it is 0 when either value is zero, which also prevents division by zero.
		/// </summary>
		public double PctChangeFromOpen
		{
			get
			{
				if (Math.Abs(Open - 0.0) > double.Epsilon && Math.Abs(Price - 0.0) > double.Epsilon)
				{
					return (Price - Open) / Open;
				}
				return 0.0;
			}
		}

		/// <summary>
		/// The time is formatted with millisecond precision as yyyyMMdd HH:mm:ss.fff.
		/// </summary>
		public override string ToString()
		{
			return string.Format("MarketPrint[Symbol={0},Price={1},Size={2},Time={3:yyyyMMdd HH:mm:ss.fff},Exchange={4},Volume={5},High={6},Low={7},Open={8},Close={9}, Condition={10}]", Symbol, Price, Size, Time, Exchange, Volume, High, Low, Open, Close, Condition);
		}

		/// <summary>
		/// Shallow copy; the Serialized byte array and CreatedAtTicks are shared with the original.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		public ulong[] CreatedAtTicks { get; set; }

		/// <summary>
		/// The market time service is not used: the print's own Time is returned as the exchange
		/// timestamp.
		/// </summary>
		public DateTime? GetExchangeTimestamp(MarketTimeService marketTimeService)
		{
			return Time;
		}

		/// <summary>
		/// Treats Time as local time of the inherited Market and converts it to UTC, so the result
		/// depends on Market being set correctly.
		/// </summary>
		public DateTime UtcExchangeTimestamp => MarketDateTime.MarketTimeZones.ConvertLocalMarketTimeToUtc(Time, base.Market);

		public byte[] Serialized { get; set; }
	}
}
