/*
 * Protobuf message binding a native account id to a trader id and a market, with all three set
 * once in the constructor. Two instances compare equal when all three values match, and the hash
 * is built from the same three values.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.NativeAccountIdParametersChange)]
	public class NativeAccountIdParameters: IMarketAndTraderRelated
	{
		[ProtoMember(1)]
		readonly string nativeAccountId;

		[ProtoMember(2)]
		readonly string traderId;

		[ProtoMember(4)]
		readonly MajorMarkets market;

		protected NativeAccountIdParameters()
		{
		}

		public NativeAccountIdParameters(string nativeAccountId, string traderId, MajorMarkets market)
		{
			this.nativeAccountId = nativeAccountId;
			this.traderId = traderId;
			this.market = market;
		}

		public string NativeAccountId
		{
			get { return nativeAccountId; }
		}

		public string TraderId
		{
			get { return traderId; }
		}

		public MajorMarkets Market
		{
			get { return market; }
		}

		public override string ToString()
		{
			return $"NativeAccountId: {NativeAccountId}, TraderId: {TraderId}, Market: {Market}";
		}

		public bool Equals(NativeAccountIdParameters other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// The string parts compare ordinally and case-sensitively, so "ACC1" and "acc1" count
			// as different accounts.
			return string.Equals(traderId, other.traderId) && string.Equals(nativeAccountId, other.nativeAccountId) &&
					market == other.market;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// A null id or trader hashes as the empty string. Each step multiplies the running
				// hash by 397 and XORs in the next value; unchecked lets overflow wrap instead of
				// throwing.
				var hashCode = (NativeAccountId ?? string.Empty).GetHashCode();
				hashCode = (hashCode * 397) ^ (TraderId ?? string.Empty).GetHashCode();
				hashCode = (hashCode * 397) ^ Market.GetHashCode();
				return hashCode;
			}
		}
	}
}
