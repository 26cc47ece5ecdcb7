/*
 * Keeps an in-memory level-2 book for one ticker: a price-keyed map of quote lines plus the best
 * ask and best bid, and reports every change through PileChanged as an array of touched lines,
 * highest price first. A snapshot replaces the whole map and sets the best prices; an update cache
 * is then applied line by line, with index-0 updates moving a best price and reclassifying the
 * rows it passes. Changing Ticker clears the map and resets the best prices to the -1 marker, so
 * index-0 updates are dropped until the next snapshot. The map is locked for reads and writes, and
 * events are raised after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using NLog;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine
{
    public class VirtualQuotePile : IVirtualQuotePile
    {
        /// <summary>
        /// Price to line for every non-empty level; prices are rounded to 10 decimal places so
        /// updates find the rows a snapshot created.
        /// </summary>
        private readonly Dictionary<decimal, QuoteLine> lines;
        private string ticker;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public VirtualQuotePile()
        {
            // -1 marks an unknown best price; GetStatus and UpdateBestPrice test for it.
            BestAskPrice = -1.0M;
            BestBidPrice = -1.0M;
            lines = new Dictionary<decimal, QuoteLine>();
        }

        #region IQuotePile Members

        /// <summary>
        /// Answers for any price, stored or not: Unknown before the first snapshot, Spread strictly
        /// between the best prices, otherwise the stored line or an empty line typed by position.
        /// With best ask 10.5 and bid 10.2, 10.3 gives Spread and an unstored 10.6 gives an empty
        /// Ask line.
        /// </summary>
        public QuoteLine GetStatus(decimal price)
        {
            if (BestAskPrice == -1.0M || BestBidPrice == -1.0M)
            {
                return new QuoteLine(price, 0, QuoteType.Unknown);
            }
            if (price < BestAskPrice && price > BestBidPrice)
            {
                return new QuoteLine(price, 0, QuoteType.Spread);
            }
            lock (lines)
            {
                return lines.ContainsKey(price) ? lines[price] : new QuoteLine(price, 0, GetTypeByPrice(price, BestAskPrice, BestBidPrice));
            }
        }

        public decimal BestAskPrice { get; private set; }

        public decimal BestBidPrice { get; private set; }

        public string Ticker
        {
            get { return ticker; }
            // Switching ticker reports every old row as size 0 and Unknown so listeners can blank
            // them, then empties the map and resets both best prices to -1.
            set
            {
                QuoteLine[] delta;
                lock (lines)
                {
                    delta = new QuoteLine[lines.Count];
                    var i = 0;
                    foreach (var entry in lines)
                    {
                        delta[i] = new QuoteLine(entry.Key, 0, QuoteType.Unknown);
                        i ++;
                    }

                    SortDelta(delta);

                    lines.Clear();
                }

                ticker = value;
                BestAskPrice = -1.0M;
                BestBidPrice = -1.0M;

                FirePileChanged(delta);
            }
        }

        public event EventHandler<PileEventArgs> PileChanged;

        #endregion

        private void FirePileChanged(QuoteLine[] lines)
        {
            var handler = PileChanged;
            handler?.Invoke(this, new PileEventArgs(lines));
        }

        /// <summary>
        /// Ignores empty snapshots and snapshots for another symbol. Best ask and bid are read from
        /// the first row. A price listed twice makes Dictionary.Add throw before the map is
        /// touched.
        /// </summary>
        public void HandleL2QuoteSnapShot(L2QuoteSnapShot snapshot)
        {
            if (snapshot.Quote == null || snapshot.Quote.Length == 0)
            {
                return;
            }
            if (snapshot.Symbol != Ticker)
            {
                return;
            }

            var containedPrices = new HashSet<decimal>();
            var addedLines = new Dictionary<decimal, QuoteLine>();

            var quote = snapshot.Quote[0];
            var bestAsk = (decimal)quote.Ask.Price;
            var bestBid = (decimal)quote.Bid.Price;
            foreach (var l2QuoteLine in snapshot.Quote)
            {
                var askLine = BuildQuoteLine(l2QuoteLine.Ask, bestAsk, bestBid);

                if (askLine != null)
                {
                    containedPrices.Add(askLine.Value.Price);
                    addedLines.Add(askLine.Value.Price, askLine.Value);
                }

                var bidLine = BuildQuoteLine(l2QuoteLine.Bid, bestAsk, bestBid);

                if (bidLine != null)
                {
                    containedPrices.Add(bidLine.Value.Price);
                    addedLines.Add(bidLine.Value.Price, bidLine.Value);
                }
            }

            // The delta covers the union of old and new prices: prices that vanished are sent as
            // size-0 lines typed against the new best prices, so the view clears them.
            HashSet<decimal> allPrices;

            lock (lines)
            {
                allPrices = new HashSet<decimal>(lines.Keys);
            }

            allPrices.UnionWith(containedPrices);

            var delta = new QuoteLine[allPrices.Count];
            var j = 0;
            foreach (var price in allPrices)
            {
                if (addedLines.ContainsKey(price))
                {
                    delta[j] = addedLines[price];
                }
                else
                {
                    delta[j] = new QuoteLine(price, 0, GetTypeByPrice(price, bestAsk, bestBid));
                }
                j ++;
            }

            SortDelta(delta);

            lock (lines)
            {
                lines.Clear();

                foreach (var entry in addedLines)
                {
                    lines.Add(entry.Key, entry.Value);
                }

                BestAskPrice = bestAsk;
                BestBidPrice = bestBid;
            }

            FirePileChanged(delta);
        }

        /// <summary>
        /// Highest price first; every delta handed to PileChanged goes through it.
        /// </summary>
        private void SortDelta(QuoteLine[] delta)
        {
            Array.Sort(delta, (line1, line2) => line2.Price.CompareTo(line1.Price));
        }

        /// <summary>
        /// Classifies by position against the given best prices, checked top-down. Example with ask
        /// 10.5 and bid 10.2: 10.6 Ask, 10.5 BestAsk, 10.3 Spread, 10.2 BestBid, 10.1 Bid.
        /// </summary>
        private QuoteType GetTypeByPrice(decimal price, decimal bestAsk, decimal bestBid)
        {
            if (price > bestAsk)
            {
                return QuoteType.Ask;
            }
            if (price == bestAsk)
            {
                return QuoteType.BestAsk;
            }
            if (price < bestBid)
            {
                return QuoteType.Bid;
            }
            if (price == bestBid)
            {
                return QuoteType.BestBid;
            }
            return QuoteType.Spread;
        }

        /// <summary>
        /// Null, zero-size or non-positive halves yield no line; the price is rounded to 10 decimal
        /// places before conversion so the same level maps to the same key.
        /// </summary>
        private QuoteLine? BuildQuoteLine(PriceSizeTime pst, decimal bestAsk, decimal bestBid)
        {
            if (pst == null || pst.Size == 0 || pst.Price <= 0)
            {
                return null;
            }

            var price = (decimal)Math.Round(pst.Price, 10);
            var type = GetTypeByPrice(price, bestAsk, bestBid);

            return new QuoteLine(price, pst.Size, type);
        }

        #region UpdateL2Quote

        /// <summary>
        /// Moves one side's best price. The same price only updates the size. A move away from the
        /// spread (bid down, ask up) turns the old best and every row between into size-0 Spread
        /// rows and removes them; a move into the spread keeps them as plain Bid or Ask rows.
        /// Example: best bid 10.2 with rows 10.1 and 10.0, a bid update at 10.0 returns 10.2
        /// Spread, 10.1 Spread, 10.0 BestBid with the new size, and removes 10.2 and 10.1.
        /// </summary>
        private QuoteLine[] UpdateBestPrice(IL2QuoteUpdateLine message)
        {
            var price = (decimal) Math.Round(message.HalfQuote.Price, 10);

            // Before a snapshot the side's best price is unknown (-1) and has no row to move; the
            // snapshot sets it, so the update is dropped.
            if ((message.IsBid ? BestBidPrice : BestAskPrice) == -1.0M)
            {
                return new QuoteLine[0];
            }

            if ((message.IsBid && price == BestBidPrice) ||
                    (!message.IsBid && price == BestAskPrice))
            {
                lock (lines)
                {
                    // QuoteLine is a value type (it is used as QuoteLine?), so the edited copy has
                    // to be written back into the map.
                    var quote = lines[price];
                    quote.Size = message.HalfQuote.Size;
                    lines[price] = quote;
                    return new[] {quote};
                }
            }

            QuoteLine[] result;

            if (message.IsBid)
            {
                if (price < BestBidPrice)
                {
                    lock (lines)
                    {
                        var concernedPrices = FindPricesBetween(price, BestBidPrice);

                        result = new QuoteLine[concernedPrices.Length + 2];
                        result[0] = new QuoteLine(BestBidPrice, 0, QuoteType.Spread);
                        lines.Remove(BestBidPrice);
                        var newQuote = new QuoteLine(price, message.HalfQuote.Size, QuoteType.BestBid);
                        lines[price] = newQuote;
                        result[1] = newQuote;
                        for (int i = 0; i < concernedPrices.Length; i ++)
                        {
                            result[i + 2] = new QuoteLine(concernedPrices[i], 0, QuoteType.Spread);
                            lines.Remove(concernedPrices[i]);
                        }
                    }
                }
                else
                {
                    lock (lines)
                    {
                        var concernedPrices = FindPricesBetween(BestBidPrice, price);

                        result = new QuoteLine[concernedPrices.Length + 2];
                        result[0] = new QuoteLine(BestBidPrice, lines[BestBidPrice].Size, QuoteType.Bid);
                        lines[BestBidPrice] = result[0];
                        var newQuote = new QuoteLine(price, message.HalfQuote.Size, QuoteType.BestBid);
                        lines[price] = newQuote;
                        result[1] = newQuote;
                        for (int i = 0; i < concernedPrices.Length; i ++)
                        {
                            var quote = lines[concernedPrices[i]];
                            quote.Type = QuoteType.Bid;
                            lines[concernedPrices[i]] = quote;
                            result[i + 2] = quote;
                        }
                    }
                }

                BestBidPrice = price;
            }
            else // ask price
            {
                if (price > BestAskPrice)
                {
                    lock (lines)
                    {
                        var concernedPrices = FindPricesBetween(BestAskPrice, price);

                        result = new QuoteLine[concernedPrices.Length + 2];
                        result[0] = new QuoteLine(BestAskPrice, 0, QuoteType.Spread);
                        lines.Remove(BestAskPrice);
                        var newQuote = new QuoteLine(price, message.HalfQuote.Size, QuoteType.BestAsk);
                        lines[price] = newQuote;
                        result[1] = newQuote;
                        for (int i = 0; i < concernedPrices.Length; i ++)
                        {
                            result[i + 2] = new QuoteLine(concernedPrices[i], 0, QuoteType.Spread);
                            lines.Remove(concernedPrices[i]);
                        }
                    }
                }
                else
                {
                    lock (lines)
                    {
                        var concernedPrices = FindPricesBetween(price, BestAskPrice);

                        result = new QuoteLine[concernedPrices.Length + 2];
                        result[0] = new QuoteLine(BestAskPrice, lines[BestAskPrice].Size, QuoteType.Ask);
                        lines[BestAskPrice] = result[0];
                        var newQuote = new QuoteLine(price, message.HalfQuote.Size, QuoteType.BestAsk);
                        lines[price] = newQuote;
                        result[1] = newQuote;
                        for (int i = 0; i < concernedPrices.Length; i ++)
                        {
                            var quote = lines[concernedPrices[i]];
                            quote.Type = QuoteType.Ask;
                            lines[concernedPrices[i]] = quote;
                            result[i + 2] = quote;
                        }
                    }
                }

                BestAskPrice = price;
            }

            SortDelta(result);
            return result;
        }

        /// <summary>
        /// Index 0 means a best-price change; any other index sets size and side on that price,
        /// creating the row if absent, and returns it alone.
        /// </summary>
        private QuoteLine[] ApplyLineUpdate(IL2QuoteUpdatePack pack, IL2QuoteUpdateLine lineUpdate)
        {
            if (lineUpdate.Index == 0)
            {
                return UpdateBestPrice(lineUpdate);
            }

            var price = (decimal)Math.Round(lineUpdate.HalfQuote.Price, 10);

            lock (lines)
            {
                var quote = lines.ContainsKey(price) ? lines[price] : new QuoteLine(price, 0, QuoteType.Unknown);
                quote.Size = lineUpdate.HalfQuote.Size;
                quote.Type = lineUpdate.IsBid ? QuoteType.Bid : QuoteType.Ask;
                lines[price] = quote;
                return new[] {quote};
            }
        }

        /// <summary>
        /// Exclusive on both ends; every caller holds the lock on lines while calling it.
        /// </summary>
        private decimal[] FindPricesBetween(decimal minPrice, decimal maxPrice)
        {
            return lines
                .Keys
                .Where(price => (price > minPrice && price < maxPrice))
                .ToList()
                .ToArray();
        }

        /// <summary>
        /// Updates for another symbol are logged and dropped. A price touched by several updates is
        /// kept once, the last version winning, before sorting and a single PileChanged.
        /// </summary>
        public void HandleL2QuoteUpdateCache(L2QuoteUpdateCache message)
        {
            if (message.Symbol != Ticker)
            {
                logger.Warn("Got L2QuoteUpdateCache for ticker {0} while listening to {1}", message.Symbol, Ticker);
                return;
            }

            var updatedPrices = new Dictionary<decimal, QuoteLine>();

            foreach (var pack in message.Updates)
            {
                foreach (var quoteLine in ApplyLineUpdate(message, pack))
                {
                    updatedPrices[quoteLine.Price] = quoteLine;
                }
            }

            var delta = updatedPrices.Values.ToArray();
            SortDelta(delta);
            FirePileChanged(delta);
        }

        #endregion
    }

    /// <summary>
    /// Carries the touched lines as FirePileChanged passes them, highest price first.
    /// </summary>
    public class PileEventArgs : EventArgs
    {
        public QuoteLine[] Lines { get; private set; }

        public PileEventArgs(QuoteLine[] lines)
        {
            Lines = lines;
        }
    }
}
