/*
 * Keeps the Level 2 book for one linked ticker and merges per-feed snapshots with the user's
 * active orders into sorted bid and ask lists. SetLevel1Quote must supply a nonzero lot size
 * first: until then UpdateWithSnapshot drops snapshots and RenderLevel2 returns without changing
 * anything. Each snapshot replaces the stored rows for its feed. RenderLevel2 rebuilds Bids and
 * Asks in place. It copies feed rows and appends order rows, then sorts bids high to low and asks
 * low to high. It then numbers distinct price levels and records MaxSize. level2TableSync guards
 * the feed table, and sync is taken only around the quote and lot size update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.Common.Transport.Tcp;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public class Level2Model : AutoNotifyBaseClass
    {
        public static readonly string LinkInfoProperty = "LinkInfo";

        private readonly ILinkableExecutionQueryService linkableExecutionQueryService;
        private readonly ITradingModeIdentity tradingModeIdentity;
        /// <summary>
        /// Taken by UpdateWithSnapshot, Clear and RenderLevel2 around every access to level2Table.
        /// </summary>
        private readonly object level2TableSync = new object();
        private readonly object sync = new object();

        private LinkInfo linkInfo = LinkInfo.Empty;
        private Level1Quote l1Quote;
        private MajorMarkets market;

        /// <summary>
        /// Keyed by the snapshot's feed cast to int, so a newer snapshot for the same feed
        /// overwrites the older one instead of adding rows.
        /// </summary>
        private readonly Dictionary<int, FeedTableRows> level2Table;
        /// <summary>
        /// Null until a quote with nonzero LotSize arrives. After that it keeps the last nonzero
        /// value, because later null or zero-lot quotes leave it unchanged.
        /// </summary>
        private long? lotSize;

        /// <summary>
        /// The same list instances are returned by Bids and Asks, so consumers see them cleared and
        /// refilled by each RenderLevel2 call.
        /// </summary>
        private readonly List<Level2Record> bids;
        private readonly List<Level2Record> asks;

        public Level2Model(ILinkableExecutionQueryService linkableExecutionQueryService, ITradingModeIdentity tradingModeIdentity)
        {
            this.bids = new List<Level2Record>();
            this.asks = new List<Level2Record>();

            this.linkableExecutionQueryService = linkableExecutionQueryService;
            this.tradingModeIdentity = tradingModeIdentity;
            this.level2Table = new Dictionary<int, FeedTableRows>();
        }

        public LinkInfo LinkInfo
        {
            get { return linkInfo; }
            set
            {
                linkInfo = value;
                // Recomputed on every assignment so RenderLevel2 can skip order rows when the
                // ticker's market is Unknown.
                market = SymbolUtils.GetMarket(linkInfo.Ticker);
                RaisePropertyChanged(LinkInfoProperty);
            }
        }

        /// <summary>
        /// Largest Size across the last rendered bids and asks, or 0 when both are empty.
        /// </summary>
        public long MaxSize { get; private set; }

        public List<Level2Record> Bids
        {
            get { return bids; }
        }

        public List<Level2Record> Asks
        {
            get { return asks; }
        }

        public void SetLevel1Quote(Level1Quote quote)
        {
            lock (sync)
            {
                l1Quote = quote;
                RecalculateLotSize();
            }
        }

        public void UpdateWithSnapshot(L2QuoteSnapShot snapshot)
        {
            // Snapshots that arrive before a lot size is known are discarded, not queued.
            if (!lotSize.HasValue)
            {
                return;
            }

            var tableRows = new FeedTableRows(snapshot, lotSize.Value);

            lock (level2TableSync)
            {
                level2Table[(int)tableRows.Feed] = tableRows;
            }
        }

        public void Clear()
        {
            lock (level2TableSync)
            {
                level2Table.Clear();
            }

            // After the table is emptied, the render still appends active orders when its other
            // conditions hold, so order rows can remain visible.
            RenderLevel2();
        }

        public void RenderLevel2()
        {
            // Without a ticker or lot size the lists keep whatever the previous render left in
            // them.
            if (string.IsNullOrEmpty(linkInfo.Ticker) || !lotSize.HasValue)
            {
                return;
            }

            asks.Clear();
            bids.Clear();

            lock (level2TableSync)
            {
                foreach (var tableRows2 in level2Table.Values)
                {
                    bids.AddRange(tableRows2.Bids);
                    asks.AddRange(tableRows2.Asks);
                }
            }

            // The segment depends on the current trading mode. Order rows are added only when a
            // segment exists and the market is recognised.
            var segmentId = linkInfo.GetSegmentId(tradingModeIdentity.TradingMode);
            if (market != MajorMarkets.Unknown && segmentId != Guid.Empty)
            {
                var orders = linkableExecutionQueryService.GetActiveOrders(segmentId, linkInfo.Ticker);
                bids.AddRange(orders.Where(o => o.Side == Side.Buy).Select(CreateOrderRow));
                // Any side other than Buy is treated as an ask.
                asks.AddRange(orders.Where(o => o.Side != Side.Buy).Select(CreateOrderRow));
            }

            bids.Sort(DescComparison);
            asks.Sort(AscComparison);

            AssignPricelevelNumbers(bids);
            AssignPricelevelNumbers(asks);

            // Example: bid sizes 500 and 300 with one ask of 200 give MaxSize 500.
            MaxSize = Math.Max(
                Bids.Count > 0 ? Bids.Max(b => b.Size) : 0,
                Asks.Count > 0 ? Asks.Max(b => b.Size) : 0);
        }

        private Level2Record CreateOrderRow(IReadonlyOrder o)
        {
            var size = o.RemainingQty;
            var recordType = CalculateLevel2RecordType(o);
            // Stop orders are placed at their trigger price, and all other orders at their limit
            // price.
            double price = recordType == Level2RecordType.BasicOrder ? o.Price : o.TriggerPrice;

            if ((o.OrderType == OrderType.TPSL)
                || (o.OrderType == OrderType.PegToMax)
                || o.OrderType == OrderType.SingleTargetHitAndRun
                || (o.OrderType == OrderType.Iceberg && o.Status == OrderStatus.Rejected))
            {
                // These order types, and rejected icebergs, get price 0. In the bid list,
                // DescComparison moves such zero-priced order rows ahead of feed rows.
                price = 0;
            }

            double lotPrice = price;

            if (l1Quote != null)
            {
                // Example: price 10.5 with a quote lot size of 100 gives LotPrice 1050. With no
                // quote, LotPrice equals Price.
                lotPrice = price * l1Quote.LotSize;
            }

            // SizeInLots uses integer division, so 250 remaining with a lot size of 100 gives 2.
            // lotSize has a value here because RenderLevel2 returns early otherwise.
            var level2Record = new Level2Record()
            {
                OrderId = o.Id,
                Price = price,
                LotPrice = lotPrice,
                FeedId = o.Destination,
                RecordType = recordType,
                Size = size,
                SizeInLots = size / lotSize.Value,
                LevelType = o.Side == Side.Buy ? Level2LevelType.Bid : Level2LevelType.Ask,
                Time = o.UpdateTime
            };

            return level2Record;
        }

        /// <summary>
        /// A rejected stop order is shown as a basic order, so it uses the limit price and takes
        /// part in level numbering.
        /// </summary>
        private static Level2RecordType CalculateLevel2RecordType(IReadonlyOrder o)
        {
            if (o.IsStop() && o.Status != OrderStatus.Rejected)
            {
                return Level2RecordType.StopOrder;
            }

            return Level2RecordType.BasicOrder;
        }

        /// <summary>
        /// Numbers distinct prices in list order, starting at 0 from the first non-stop row, and
        /// stop rows keep their previous number. Example: ask prices 10.0, 10.0, 10.1 and 10.3 get
        /// 0, 0, 1 and 2. If every row is a stop order, nothing is assigned.
        /// </summary>
        private static void AssignPricelevelNumbers(List<Level2Record> records)
        {
            if (records.Count == 0)
            {
                return;
            }

            double lastPrice = 0;
            foreach (var record in records)
            {
                if (record.RecordType != Level2RecordType.StopOrder)
                {
                    lastPrice = record.Price;
                    break;
                }
            }

            int levelNumber = 0;
            foreach (var record in records)
            {
                if (record.RecordType == Level2RecordType.StopOrder)
                {
                    continue;
                }

                // A difference larger than double.Epsilon amounts to any nonzero difference, so
                // only exactly equal prices share a level.
                if (Math.Abs(record.Price - lastPrice) > double.Epsilon)
                {
                    lastPrice = record.Price;
                    ++levelNumber;
                }

                record.PriceLevelNumber = levelNumber;
            }
        }

        /// <summary>
        /// Nulls sort first and lower prices come before higher ones. Equal prices fall back to
        /// SizeFeedIdComparison.
        /// </summary>
        private static int AscComparison(Level2Record x, Level2Record y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            if (y == null)
            {
                return 1;
            }

            if (x.Price > y.Price)
            {
                return 1;
            }

            if (x.Price < y.Price)
            {
                return -1;
            }

            return SizeFeedIdComparison(x, y);
        }

        private static int DescComparison(Level2Record x, Level2Record y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            if (y == null)
            {
                return 1;
            }

            // A zero-priced order row sorts before any feed row, whatever the feed row's price.
            // The next check is the mirror case.
            if (x.OrderId != null && x.Price <= 0 && y.OrderId == null)
            {
                return -1;
            }
            if (y.OrderId != null && y.Price <= 0 && x.OrderId == null)
            {
                return 1;
            }

            // After that, higher prices come first, which puts the best bid at the top.
            if (x.Price > y.Price)
            {
                return -1;
            }

            if (x.Price < y.Price)
            {
                return 1;
            }

            return SizeFeedIdComparison(x, y);
        }

        /// <summary>
        /// Breaks price ties: order rows sort after feed rows, then feed rows go by descending
        /// size, then by feed id. Two order rows compare as equal, so their relative order is
        /// not stable.
        /// </summary>
        private static int SizeFeedIdComparison(Level2Record x, Level2Record y)
        {
            if (x.IsOrderRecord)
            {
                return y.IsOrderRecord ? 0 : 1;
            }
            if (y.IsOrderRecord)
            {
                return -1;
            }

            if (x.Size > y.Size)
            {
                return -1;
            }

            if (x.Size < y.Size)
            {
                return 1;
            }

            // Ordinal comparison gives a fixed, culture-independent order for equal-size feed
            // rows.
            return string.CompareOrdinal(x.FeedId, y.FeedId);
        }

        /// <summary>
        /// Leaves lotSize untouched for a missing quote or a zero lot size, so an earlier valid
        /// value survives.
        /// </summary>
        private void RecalculateLotSize()
        {
            if (l1Quote == null || l1Quote.LotSize == 0)
            {
                return;
            }

            lotSize = (long)l1Quote.LotSize;
        }
    }
}
