/*
 * Turns one level-2 snapshot into two lists of display rows, one for bids and one for asks, and
 * defines the row type those lists hold. The constructor walks the snapshot's quote array once. It
 * keeps each side of an entry only when that side is present with positive size and price, and
 * stamps it with the feed code, lot-scaled price and size, and the array position. Both lists are
 * filled during construction and exposed only as sequences.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public class FeedTableRows
    {
        /// <summary>
        /// Created with capacity equal to the quote array length, since each array entry adds at
        /// most one bid and one ask.
        /// </summary>
        readonly IList<Level2Record> bids;
        readonly IList<Level2Record> asks;

        public IEnumerable<Level2Record> Bids
        {
            get { return bids; }
        }

        public IEnumerable<Level2Record> Asks
        {
            get { return asks; }
        }

        public Exchange Feed { get; private set; }

        /// <summary>
        /// lotSize must be nonzero, because SizeInLots is a long division by it, which throws
        /// DivideByZeroException on zero.
        /// </summary>
        public FeedTableRows(L2QuoteSnapShot l2, long lotSize)
        {
            Feed = l2.Feed;
            bids = new List<Level2Record>(l2.Quote == null ? 0 : l2.Quote.Length);
            asks = new List<Level2Record>(l2.Quote == null ? 0 : l2.Quote.Length);
            // A null quote array leaves both lists empty, but Feed is still set.
            if (l2.Quote == null)
                return;

            for (int i = 0; i < l2.Quote.Length; i++)
            {
                var quote = l2.Quote[i];
                // Null entries are skipped and Index keeps the array position, so Index values can
                // have gaps: for entries [q0, null, q2] the rows carry Index 0 and 2.
                if (quote == null)
                    continue;
                //bid
                if (quote.Bid != null && quote.Bid.Size > 0 && quote.Bid.Price > 0)
                {
                    // A zero timestamp falls back to entry 0's bid time, so a deeper level with no
                    // time shows the top level's time; if entry 0 has no bid, the row keeps tick
                    // 0.
                    long ticks = quote.Bid.Time.Ticks; 
                    if (ticks == 0 && l2.Quote[0] != null && l2.Quote[0].Bid != null)
                        ticks = l2.Quote[0].Bid.Time.Ticks;
                    // SizeInLots truncates, so Size 250 with lotSize 100 gives 2. LotPrice is
                    // price times lotSize, so 1.25 with 100 gives 125.
                    var level = new Level2Record
                    {
                        RecordType = Level2RecordType.BidLevel,
                        LevelType = Level2LevelType.Bid,
                        FeedId = ExchangeHelper.EncodeMMID(l2.Feed),
                        Price = quote.Bid.Price,
                        LotPrice = quote.Bid.Price * lotSize,
                        Size = quote.Bid.Size,
                        SizeInLots =  quote.Bid.Size/lotSize,
                        Index = i,
                        Time = new System.DateTime(ticks)
                    };
                    bids.Add(level);
                }
                //ask
                if (quote.Ask != null && quote.Ask.Size > 0 && quote.Ask.Price > 0)
                {
                    // Same fallback as the bid side, but reading entry 0's ask time.
                    long ticks = quote.Ask.Time.Ticks;
                    if (ticks == 0 && l2.Quote[0] != null && l2.Quote[0].Ask != null)
                        ticks = l2.Quote[0].Ask.Time.Ticks;
                    var level = new Level2Record
                    {
                        RecordType = Level2RecordType.AskLevel,
                        LevelType = Level2LevelType.Ask,
                        FeedId = ExchangeHelper.EncodeMMID(l2.Feed),
                        Price = quote.Ask.Price,
                        LotPrice = quote.Ask.Price*lotSize,
                        Size = quote.Ask.Size,
                        SizeInLots = quote.Ask.Size / lotSize,
                        Index = i,
                        Time = new System.DateTime(ticks)
                    };
                    asks.Add(level);
                }
            }
        }
    }

    public class Level2Record : AutoNotifyBaseClass
    {
        public string FeedId { get; set; }
        public double Price { get; set; }
        public double LotPrice { get; set; }
        public long Size { get; set; }
        public long SizeInLots { get; set; }
        public System.DateTime Time { get; set; }
        public string OrderId { get; set; } //nullable
        public Exchange MyExchange { get; set; }
        public int Index { get; set; }
        public string ThePrice { get; set; }
        public Level2RecordType RecordType { get; set; }
        public Level2LevelType LevelType { get; set; }
        /// <summary>
        /// Rows built by FeedTableRows leave PriceLevelNumber at 0, so IsBestLevel reads true for
        /// each of them unless the number is assigned.
        /// </summary>
        public bool IsBestLevel => PriceLevelNumber == 0;
        public int PriceLevelNumber { get; set; }

        /// <summary>
        /// Only BasicOrder and StopOrder count as order rows. Rows made by FeedTableRows are BidLevel
        /// or AskLevel and never qualify.
        /// </summary>
        public bool IsOrderRecord => RecordType == Level2RecordType.BasicOrder
                                    || RecordType == Level2RecordType.StopOrder; 
    }
}
