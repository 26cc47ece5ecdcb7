/*
 * Level1Quote is a protobuf bus message that bundles one symbol's best quote, last print,
 * imbalance update and a set of reference values and fees. Its Symbol is not stored on the message
 * itself but is routed through the nested Quote and LastPrint objects. GetDecimals turns
 * PriceIncrement into a count of decimal places, and GetQuoteFormat builds on it to give a numeric
 * format string for displaying prices.
 */
using ProtoBuf;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.Tracking;
using Jalvivex.Common.Utils.Extensions;
using System;
using System.Globalization;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.L1Quotes)]
	public class Level1Quote : BaseSymbolRelatedMessage, ICloneable, ITrackableMessage
	{
		[ProtoMember(1)]
		public BidAskQuote Quote { get; set; }

		[ProtoMember(7)]
		public double PreviousClose { get; set; }

		[ProtoMember(8)]
		public long AvgVolume { get; set; }

		[ProtoMember(11)]
		public double LotSize { get; set; }

		[ProtoMember(12)]
		public MarketPrint LastPrint { get; set; }

		[ProtoMember(13)]
		public bool IsUpTickRuleEnabled { get; set; }

		[ProtoMember(14)]
		public NYSEImbalanceUpdate ImbalanceUpdate { get; set; }

		[ProtoMember(15)]
		public double PriceIncrement { get; set; }

		[ProtoMember(16)]
		public string Section { get; set; }

		[ProtoMember(17)]
		public string SectionDescription { get; set; }

		[ProtoMember(18)]
		public string LongName { get; set; }

		[ProtoMember(19)]
		public string ShortName { get; set; }

		[ProtoMember(20)]
		public string LatName { get; set; }

		[ProtoMember(21)]
		public double MinPrice { get; set; }

		[ProtoMember(22)]
		public double MaxPrice { get; set; }

		[ProtoMember(23)]
		public double BuyDeposit { get; set; }

		[ProtoMember(24)]
		public double SellDeposit { get; set; }

		[ProtoMember(26)]
		public double StepPrice { get; set; }

		[ProtoMember(27)]
		public double ExchangeFee { get; set; }

		[ProtoMember(28)]
		public double ClearingFee { get; set; }

		[ProtoMember(29)]
		public bool IsHalted { get; set; }

		/// <summary>
		/// The symbol lives in the nested messages: the getter prefers Quote's symbol and falls
		/// back to LastPrint's, returning null when neither has one.
		/// </summary>
		public override string Symbol
		{
			get
			{
				if (Quote?.Symbol != null)
				{
					return Quote.Symbol;
				}
				return LastPrint?.Symbol;
			}
			// Only nested messages that already carry a non-null symbol are overwritten, so a
			// message whose Quote and LastPrint are both missing or symbol-less silently drops the
			// value.
			set
			{
				if (Quote?.Symbol != null)
				{
					Quote.Symbol = value;
				}
				if (LastPrint?.Symbol != null)
				{
					LastPrint.Symbol = value;
				}
			}
		}

		/// <summary>
		/// CreatedAtTicks is joined as a bracketed, comma-separated list.
		/// </summary>
		public override string ToString()
		{
			return $"Quote: {Quote}, " + $"PreviousClose: {PreviousClose}, " + $"AvgVolume: {AvgVolume}, " + $"LotSize: {LotSize}, " + $"LastPrint: {LastPrint}, " + $"IsUpTickRuleEnabled: {IsUpTickRuleEnabled}, " + $"ImbalanceUpdate: {ImbalanceUpdate}, " + $"PriceIncrement: {PriceIncrement}, " + "Section: " + Section + ", SectionDescription: " + SectionDescription + ", LongName: " + LongName + ", ShortName: " + ShortName + ", LatName: " + LatName + ", " + $"MinPrice: {MinPrice}, " + $"MaxPrice: {MaxPrice}, " + $"BuyDeposit: {BuyDeposit}, " + $"SellDeposit: {SellDeposit}, " + $"StepPrice: {StepPrice}, " + $"ExchangeFee: {ExchangeFee}, " + $"ClearingFee: {ClearingFee}, " + "Symbol: " + Symbol + ", CreatedAtTicks: " + CreatedAtTicks.SafeSurroundAndJoin(", ", "[", "]") + $"IsHalted: {IsHalted}";
		}

		/// <summary>
		/// Shallow copy: the clone shares the same Quote, LastPrint and ImbalanceUpdate instances,
		/// so changing the clone's Symbol also changes the original's.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Increments of 1 or more, zero and negatives all yield 0 decimals.
		/// </summary>
		public int GetDecimals()
		{
			if (PriceIncrement >= 1.0 || PriceIncrement <= 0.0)
			{
				return 0;
			}
			// The custom pattern allows up to 22 fractional digits, which avoids exponent notation
			// for small increments such as 0.00001.
			string text = PriceIncrement.ToString("0.######################", CultureInfo.InvariantCulture);
			// Counts the characters after the point, for example 0.01 gives ".01", whose length of
			// 3 minus 1 is 2 decimals.
			return text.Substring(text.IndexOf('.')).Length - 1;
		}

		/// <summary>
		/// Always shows the increment's decimals and allows up to two more, for example 2 decimals
		/// give "0.00##" and 0 decimals give "0.##".
		/// </summary>
		public string GetQuoteFormat()
		{
			return "0." + new string('0', GetDecimals()) + "##";
		}

		/// <summary>
		/// CreatedAtTicks has no ProtoMember attribute, so it is not part of the serialized
		/// payload.
		/// </summary>
		public ulong[] CreatedAtTicks { get; set; }
	}
}
