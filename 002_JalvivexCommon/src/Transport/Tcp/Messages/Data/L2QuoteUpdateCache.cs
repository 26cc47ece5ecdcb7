/*
 * Batches level-2 changes for one symbol and feed as a list of parts keyed by side and index.
 * Merge folds another batch into this one so each (IsBid, Index) slot holds the newest half-quote.
 * GetExchangeTimestamp reports the latest quote time across the parts, normalized against the
 * market's current local time from MarketTimeService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoBufMessage(MessageType.Level2UpdateCache)]
    [ProtoContract]
    public class L2QuoteUpdateCache : BaseSymbolRelatedMessage, ICloneable, IL2QuoteUpdatePack, IExchangeTimestamped
    {
        [ProtoMember(1)]
        public Exchange Feed { get; set; }

        [ProtoMember(2)]
        public List<L2QuoteUpdatePart> Updates { get; set; }

        [ProtoMember(3)]
        public override String Symbol { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public ulong[] CreatedAtTicks { get; set; }
        /// <summary>
        /// Skips parts that have no HalfQuote. Returns null when Updates is null or no part has a
        /// quote; otherwise returns the maximum normalized time.
        /// </summary>
        public DateTime? GetExchangeTimestamp(MarketTimeService marketTimeService)
        {
            if (Updates == null)
            {
                return default(DateTime?);
            }

            var now = marketTimeService.GetLocalTime(Market);

            return Updates
                .Where(u => u.HalfQuote != null)
                .Select(u => u.HalfQuote.Time.NormalizeTimeSpan(now))
                .Aggregate(default(DateTime?), (max, time) =>
                    max.HasValue
                        ? (max.Value.CompareTo(time) >= 0 ? max : new DateTime?(time))
                        : new DateTime?(time));
        }

        
        public byte[] Serialized { get; set; }

        /// <summary>
        /// Throws on a symbol or feed mismatch before changing anything. For each incoming part, it
        /// overwrites HalfQuote on the existing part with the same IsBid and Index, or appends the
        /// incoming part object itself rather than a copy. For example, if this batch holds bid 0
        /// and the other holds bid 0 and ask 1, bid 0 takes the other's quote and ask 1 is added.
        /// Both Updates lists must be non-null.
        /// </summary>
        public void Merge(L2QuoteUpdateCache other)
        {
            if (other.Symbol != Symbol)
            {
                throw new ArgumentException("Cannot merge update with other symbol");
            }

            if ( other.Feed != Feed)
            {
                throw new ArgumentException("Cannot merge update with other exchange");
            }

            foreach(L2QuoteUpdatePart otherPart in other.Updates)
            {
                // Linear search for each incoming part, so merge cost grows with the product of
                // both list sizes.
                L2QuoteUpdatePart thisPart = Updates.Find((p) => p.IsBid == otherPart.IsBid && p.Index == otherPart.Index);

                if (thisPart == null)
                {
                    Updates.Add(otherPart);
                }else
                {
                    thisPart.HalfQuote = otherPart.HalfQuote;
                }
            }
        }
    }
}
