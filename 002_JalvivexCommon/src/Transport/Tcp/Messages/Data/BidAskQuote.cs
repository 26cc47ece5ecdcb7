/*
 * Protobuf quote that holds a symbol's bid and ask as PriceSizeTime objects, with an optional mark
 * price. It can be cloned shallowly and carries CreatedAtTicks and a Serialized buffer outside the
 * protobuf contract. It also derives an exchange timestamp from the bid and ask times against the
 * market's local clock.
 */
using System;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.Tracking;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    /// <summary>
    /// National best quote
    /// </summary>
    [ProtoContract]
    [ProtoBufMessage(MessageType.BidAsk)]
    public class BidAskQuote : BaseSymbolRelatedMessage, ICloneable, ITrackableMessage, IExchangeTimestamped, ISerializedMessageContainer
    {
        /// <summary>
        /// Symbol
        /// </summary>
        [ProtoMember(1)]
        public override string Symbol { get; set; }

        /// <summary>
        /// NBB
        /// </summary>
        [ProtoMember(2)]
        public PriceSizeTime Bid { get; set; }

        /// <summary>
        /// NBO
        /// </summary>
        [ProtoMember(3)]
        public PriceSizeTime Ask { get; set; }

        /// <summary>
        /// This is nullable, so a quote can leave the mark price out, and ToString then prints it
        /// as empty text.
        /// </summary>
        [ProtoMember(4)]
        public double? MarkPrice { get; set; }

        public override string ToString()
        {
            // The placeholder indexes are out of order, so MarkPrice, the sixth argument, prints
            // second.
            return string.Format("BidAskQuote[Symbol={0},mark={5},bid={1},bidTime={2},ask={3},askTime={4}]", Symbol, Bid, Bid.Time, Ask, Ask.Time, MarkPrice);
        }

        public object Clone()
        {
            // The clone shares the same Bid and Ask objects and the same CreatedAtTicks and
            // Serialized arrays with the original.
            return MemberwiseClone();
        }

        /// <summary>
        /// This has no ProtoMember attribute, so it is not part of the protobuf payload.
        /// </summary>
        public ulong[] CreatedAtTicks { get; set; }

        public DateTime? GetExchangeTimestamp(MarketTimeService marketTimeService)
        {
            // Market comes from the base class. A missing Bid or Ask passes null for its time, and
            // Util.NormalizeTimeSpan computes the result from both times and this local time.
            DateTime marketLocalTime = marketTimeService.GetLocalTime(Market);
            return Util.NormalizeTimeSpan(Bid?.Time, Ask?.Time, marketLocalTime);
        }

        /// <summary>
        /// This buffer is also outside the contract and is exposed for the
        /// ISerializedMessageContainer role.
        /// </summary>
        public byte[] Serialized { get; set; }
    }
}
