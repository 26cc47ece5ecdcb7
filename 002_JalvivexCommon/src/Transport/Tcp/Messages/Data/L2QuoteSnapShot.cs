/*
 * Full level-2 book for one symbol from one feed, sent as a protobuf message. LotSize,
 * CreatedAtTicks and Serialized have no ProtoMember and are not sent. ExchangeTimestamp finds the
 * latest bid or ask time in the book, and UtcExchangeTimestamp converts that time to UTC using the
 * message's Market.
 */
using System;
using System.Linq;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Utils;
using Newtonsoft.Json;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoBufMessage(MessageType.Level2)]
    [ProtoContract]
    public class L2QuoteSnapShot : BaseSymbolRelatedMessage, ICloneable, IL2QuoteUpdatePack
    {
        [ProtoMember(1)]
        public Exchange Feed { get; set; }

        [ProtoMember(2)]
        public L2QuoteLine[] Quote { get; set; }

        [ProtoMember(3)]
        public override String Symbol { get; set; }
        
        public double LotSize { get; set; }

        /// <summary>
        /// Copies the snapshot shallowly, then rebuilds Quote with a DeepCopy of each line so the
        /// copy shares no lines. A null Quote, or a null line inside it, throws here.
        /// </summary>
        public L2QuoteSnapShot DeepCopy()
        {
            L2QuoteSnapShot obj = (L2QuoteSnapShot)this.Clone();
            obj.Quote = Quote.Select(q => q.DeepCopy()).ToArray();
            return obj;
        }

        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        public override string ToString()
        {
            return $"Snapshot[Feed={Feed},Symbol={Symbol}]";
        }

        public ulong[] CreatedAtTicks { get; set; }
        
        public DateTime? ExchangeTimestamp
        {
            get
            {
                // Reads the clock once per call, with Kind cleared, so every line is normalized
                // against the same instant.
                var now = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
                // For each line, uses the later of the normalized bid and ask times, or whichever
                // side exists, or null if neither does. It then folds these to the maximum,
                // ignoring nulls. For example, lines at 09:30:00 and 09:31:00 give 09:31:00. A
                // null Quote, an empty Quote, or lines with no sides all give null.
                return Quote?.Select(u => u.Bid == null ? u.Ask == null ? default(DateTime?)
                                                  : Util.NormalizeTimeSpan(u.Ask.Time, now) : u.Ask != null
                                                  ? Util.Max(Util.NormalizeTimeSpan(u.Bid.Time, now), Util.NormalizeTimeSpan(u.Ask.Time, now))
                                                  : Util.NormalizeTimeSpan(u.Bid.Time, now))
                                              .Aggregate(default(DateTime?), (max, dateTime) =>
                                                  max.HasValue ? (dateTime.HasValue ? (max.Value.CompareTo(dateTime.Value) >= 0 ? max : dateTime) : max) : dateTime);
            }
        }
        /// <summary>
        /// Null whenever ExchangeTimestamp is null.
        /// </summary>
        public DateTime? UtcExchangeTimestamp => ExchangeTimestamp?.ConvertLocalMarketTimeToUtc(Market);

        public byte[] Serialized { get; set; }
    }
}
