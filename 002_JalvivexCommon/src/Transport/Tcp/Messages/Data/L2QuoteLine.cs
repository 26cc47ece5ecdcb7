/*
 * One price level of a book, holding a bid side and an ask side. Clone is shallow; DeepCopy also
 * clones each side.
 */
using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class L2QuoteLine: ICloneable
    {
        [ProtoMember(2)]
        public PriceSizeTime Bid { get; set; }
        [ProtoMember(3)]
        public PriceSizeTime Ask { get; set; }

        public override string ToString()
        {
            return $"BidAskQuote[bid={Bid},ask={Ask}]";
        }

        /// <summary>
        /// Clones the line and then replaces both sides with their own clones, so the copy shares
        /// no PriceSizeTime with the original. A null side stays null.
        /// </summary>
        public L2QuoteLine DeepCopy()
        {
            L2QuoteLine obj = this.Clone();
            obj.Bid = Bid?.Clone();
            obj.Ask = Ask?.Clone();
            return obj;
        }

        public L2QuoteLine Clone()
        {
            return (L2QuoteLine)((ICloneable)this).Clone();
        }

        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
