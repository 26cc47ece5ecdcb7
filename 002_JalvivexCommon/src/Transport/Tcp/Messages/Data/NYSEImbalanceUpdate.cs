/*
 * NYSEImbalanceUpdate is a bus message for an imbalance on one symbol. RegulatoryVolume is signed,
 * and the side, the absolute volume and the share of cumulative volume are all derived from it.
 * Serialized and CreatedAtTicks are not protobuf members.
 */
using ProtoBuf;
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.Tracking;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.NYSEImbalanceUpdate)]
	public class NYSEImbalanceUpdate : BaseSymbolRelatedMessage, ISerializedMessageContainer, ITrackableMessage, ICloneable
	{
		[ProtoMember(1)]
		public long RegulatoryVolume { get; set; }

		[ProtoMember(2)]
		public TimeSpan Time { get; set; }

		[ProtoMember(3)]
		public override string Symbol { get; set; }

		[ProtoMember(4)]
		public long PairedVolume { get; set; }

		[ProtoMember(5)]
		public long InitVol { get; set; }

		[ProtoMember(6)]
		public long CumVol { get; set; }

		[ProtoMember(7)]
		public double Price { get; set; }

		/// <summary>
		/// A positive volume means Buy and a negative one means Sell; zero maps to SellShort.
		/// </summary>
		public Side ImbalanceSide
		{
			get
			{
				if (RegulatoryVolume > 0)
				{
					return Side.Buy;
				}
				if (RegulatoryVolume < 0)
				{
					return Side.Sell;
				}
				return Side.SellShort;
			}
		}

		public long UnsignedVolume => Math.Abs(RegulatoryVolume);

		/// <summary>
		/// Returns a fraction, not a percent, for example RegulatoryVolume -3000 with CumVol 12000
		/// gives 0.25; it is 0 when CumVol is zero or negative.
		/// </summary>
		public double PctVol
		{
			get
			{
				double result = 0.0;
				if (CumVol > 0)
				{
					result = (double)UnsignedVolume / (double)CumVol;
				}
				return result;
			}
		}

		public byte[] Serialized { get; set; }

		public ulong[] CreatedAtTicks { get; set; }

		/// <summary>
		/// Shallow copy sharing the Serialized and CreatedAtTicks arrays.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
