/*
 * Keeps a price ladder of quote lines for one instrument, built from Level 2 snapshots and
 * overlaid with the user's limit orders and position. A subclass supplies trading data, the price
 * step and the capacity through Init. Each snapshot updates the best bid and ask and rewrites the
 * ladder under quoteLinesLocker. The first snapshot after Init or a reload also loads active
 * orders and the position. Handlers for position, unrealized profit and loss, and order changes
 * mark lines inside the unrealized range, label the bound line and set order sizes, then raise
 * Updated. The ladder is shared with readers through Quotes and GetLineAt, which take the same
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Part.Level2Control;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public class QuotesPileModel : IQuotesPileModel
    {
        /// <summary>
        /// Guards orderedQuotesList and the lines inside it. Monitor locks are reentrant, so
        /// methods that already hold it can enumerate Quotes.
        /// </summary>
        private readonly object quoteLinesLocker = new object();
        private IQuotesPileTradingData tradingData;
        private IOrderedQuotesList orderedQuotesList;
        /// <summary>
        /// The price of the line that shows the unrealized value: null when flat, otherwise the
        /// best bid or best ask.
        /// </summary>
        private double? unrealizedBoundPriceLevel;
        /// <summary>
        /// Kept even when no line can show it, so it can be reapplied when the bound line moves or
        /// the ladder is rebuilt.
        /// </summary>
        private double unrealizedValue;
        private double bestBidPrice;
        private double bestAskPrice;

        public QuotesPileModel()
        {
            // double.MinValue marks the step as unknown, and AdjustBreakEvenLevel skips snapping
            // while the step is not positive.
            PriceStep = double.MinValue;
            // Makes the first snapshot after construction load orders and the position.
            NeedToRequestTradingData = true;
        }

        protected bool NeedToRequestTradingData { get; set; }

        protected bool Initialized { get; private set; }

        protected void Init(IQuotesPileTradingData tradingData, double priceStep, int capacity)
        {
            this.tradingData = tradingData;
            PriceStep = priceStep;
            // The ladder is rebuilt from scratch, so every line starts fresh for the new step and
            // capacity.
            this.orderedQuotesList = new OrderedQuotesList(PriceStep, capacity);
            AdjustBreakEvenLevel();
            Initialized = true;
        }

        protected void Clear()
        {
            tradingData = null;
            PriceStep = double.MinValue;
            orderedQuotesList = null;
            Initialized = false;
        }

        protected virtual void ReloadModel(string newTicker)
        {
            Clear();
            // Clear resets the ladder, and the flag makes the next snapshot reload orders and the
            // position for the new ticker.
            NeedToRequestTradingData = true;
        }

        public double PriceStep { get; private set; }

        public PositionSide PositionSide { get; private set; }

        public double BreakEvenLevel { get; private set; }

        public double BestBidPrice
        {
            get { return this.bestBidPrice; }
            private set
            {
                this.bestBidPrice = value;
                AdjustUnrealizedBoundLevel();
            }
        }

        public double BestAskPrice
        {
            get
            {
                return bestAskPrice;
            }
            private set
            {
                this.bestAskPrice = value;
                AdjustUnrealizedBoundLevel();
            }
        }

        public event EventHandler Updated;

        public event EventHandler TickerChanged;

        public IEnumerable<QuoteLine> Quotes
        {
            get
            {
                // Because this is an iterator, the lock is taken when enumeration starts and is
                // held until the enumeration ends or is disposed. Callers should therefore finish
                // enumerating promptly.
                lock (quoteLinesLocker)
                {
                    if (orderedQuotesList == null)
                    {
                        yield break;
                    }
                    
                    foreach (var quotesLine in orderedQuotesList.Lines)
                    {
                        yield return quotesLine;
                    }
                }
            }
        }

        public QuoteLine GetLineAt(double price)
        {
            lock (quoteLinesLocker)
            {
                return orderedQuotesList.GetLineAt(price);
            }
        }

        protected virtual void RaiseUpdated()
        {
            EventUtil.Raise(Updated, this);
        }

        protected void RaiseTickerChanged()
        {
            EventUtil.Raise(TickerChanged, this);
        }

        private void AdjustBreakEvenLevel()
        {
            // A zero or negative average price means there is no position, so there is nothing to
            // snap. Before Init the step is not known yet, and Init snaps the level then.
            if (BreakEvenLevel <= 0 || PriceStep <= 0)
            {
                return;
            }

            // The arithmetic is done in decimal so that the remainder is not distorted by binary
            // fractions. For example, price 10.037 with step 0.01 gives a remainder of 0.007 and a
            // level of 10.03.
            var price = (decimal)BreakEvenLevel;
            var step = (decimal)PriceStep;
            var level = price - price % step;

            // A long position rounds up to the next step, so 10.037 becomes 10.04. Other sides
            // round down, so 10.037 stays 10.03. A price already on a step is left unchanged.
            if (PositionSide == PositionSide.Long && level != price)
            {
                level += step;
            }

            BreakEvenLevel = (double)level;
        }

        public void HandleL2QuoteSnapShot(L2QuoteSnapShot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }

            // An empty snapshot carries no top of book, so nothing is updated and no event is
            // raised.
            if (snapshot.Quote.Length == 0)
            {
                return;
            }

            var topQuote = snapshot.Quote[0];

            // Each setter recomputes the unrealized bound, which may take the lock, so both are
            // set before this method takes it.
            BestAskPrice = topQuote.Ask.Price;
            BestBidPrice = topQuote.Bid.Price;

            lock (quoteLinesLocker)
            {
                BuildAndRebuildOrderedQuotesLines(snapshot);
                // Orders and the position are loaded inside the same lock as the rebuild, so
                // readers see lines that already carry order sizes. Loading them after the rebuild
                // means the lines for the new prices already exist.
                if (NeedToRequestTradingData)
                {
                    InitTradingData();
                    this.NeedToRequestTradingData = false;
                }
            }

            RaiseUpdated();
        }

        private void InitTradingData()
        {
            // A lookup returns an empty sequence for a missing price, so lines without orders have
            // their sizes reset to zero. Prices must match exactly as doubles.
            var orders = tradingData.GetActiveLimitOrders().ToLookup(order => order.Price);

            foreach (var line in this.orderedQuotesList.Lines)
            {
                var ordersOnPrice = orders[line.Price];
                SetBuySellSizes(line, ordersOnPrice);
            }

            // A null position is replaced by the empty position so that the handler below always
            // gets values.
            IPositionInfo position = tradingData.GetPosition() ?? emptyPosition;
            HandleRealizedPositionChanged(position);
        }

        private void BuildAndRebuildOrderedQuotesLines(L2QuoteSnapShot snapshot)
        {
            int lowestAskIndex, highestBidIndex;
            GetSnapshotPriceBoundsIndexes(snapshot, out lowestAskIndex, out highestBidIndex);
            // Either index is -1 only when the scan found no priced ask or no priced bid, and then
            // the ladder keeps its previous content.
            if (lowestAskIndex < 0 || highestBidIndex < 0)
            {
                return;
            }

            var minPriceTheoretical = snapshot.Quote[highestBidIndex].Bid.Price;
            var maxPriceTheoretical = snapshot.Quote[lowestAskIndex].Ask.Price;
            orderedQuotesList.SetExpectedBounds(minPriceTheoretical, maxPriceTheoretical, this.BestAskPrice);

            double? prevAskPrice = null;
            double? prevBidPrice = null;
            // Walks from the deepest index up to the top of book (index 0), so each side moves
            // toward the spread. Starting at the larger index covers both sides, and each side is
            // gated by its own index. For example, indexes 1 and 2 walk i = 2, 1, 0, and the ask
            // side is used only at 1 and 0.
            for (int i = Math.Max(highestBidIndex, lowestAskIndex); i >= 0; i--)
            {
                L2QuoteLine quoteLine = snapshot.Quote[i];
                if (i <= lowestAskIndex && QuoteIsValid(quoteLine.Ask))
                {
                    double askPrice = quoteLine.Ask.Price;

                    if (prevAskPrice != null)
                    {
                        // Lines between this ask and the deeper ask seen before it hold no quote,
                        // so they are reset to empty ask levels. The higher price is passed first
                        // here, as it is for bids and for the spread.
                        foreach (var line in this.orderedQuotesList.Between(prevAskPrice.Value, askPrice))
                        {
                            if (line != null)
                            {
                                line.Clear();
                                line.SemanticType = Level2LevelType.Ask;
                                line.IsUnrealizedArea = this.IsWithinUnrealizedArea(line.Price);
                            }
                        }
                    }

                    // A price outside the ladder returns null. The line is then skipped, and
                    // prevAskPrice does not advance, so the next gap is measured from the last ask
                    // that was placed.
                    QuoteLine askLine = orderedQuotesList.GetLineAt(askPrice);

                    if (askLine != null)
                    {
                        askLine.Type = i == 0 ? QuoteType.BestAsk : QuoteType.Ask;
                        askLine.SemanticType = Level2LevelType.Ask;
                        askLine.Volume = quoteLine.Ask.Size;
                        askLine.FeedId = ExchangeHelper.EncodeMMID(snapshot.Feed);
                        // A level with zero ticks borrows the time of the top-of-book ask.
                        askLine.Time = new DateTime(quoteLine.Ask.Time.Ticks == 0
                            ? snapshot.Quote[0].Ask.Time.Ticks
                            : quoteLine.Ask.Time.Ticks);
                        askLine.IsUnrealizedArea = this.IsWithinUnrealizedArea(askPrice);

                        prevAskPrice = askPrice;
                    }
                }

                if (i <= highestBidIndex && QuoteIsValid(quoteLine.Bid))
                {
                    double bidPrice = quoteLine.Bid.Price;

                    if (prevBidPrice != null)
                    {
                        foreach (var line in this.orderedQuotesList.Between(bidPrice, prevBidPrice.Value))
                        {
                            if (line != null)
                            {
                                line.Clear();
                                line.SemanticType = Level2LevelType.Bid;
                                line.IsUnrealizedArea = this.IsWithinUnrealizedArea(line.Price);
                            }
                        }
                    }

                    QuoteLine bidLine = orderedQuotesList.GetLineAt(bidPrice);

                    if (bidLine != null)
                    {
                        bidLine.Type = i == 0 ? QuoteType.BestBid : QuoteType.Bid;
                        bidLine.SemanticType = Level2LevelType.Bid;
                        bidLine.Volume = quoteLine.Bid.Size;
                        bidLine.FeedId = ExchangeHelper.EncodeMMID(snapshot.Feed);
                        bidLine.Time = new DateTime(quoteLine.Bid.Time.Ticks == 0
                            ? snapshot.Quote[0].Bid.Time.Ticks
                            : quoteLine.Bid.Time.Ticks);
                        bidLine.IsUnrealizedArea = this.IsWithinUnrealizedArea(bidPrice);

                        prevBidPrice = bidPrice;
                    }
                }
            }

            // After the loop, prevAskPrice and prevBidPrice hold the best ask and best bid that
            // were placed, and the lines between them are marked as spread.
            if (prevAskPrice != null && prevBidPrice != null)
            {
                foreach (var line in this.orderedQuotesList.Between(prevAskPrice.Value, prevBidPrice.Value))
                {
                    if (line != null)
                    {
                        line.Clear();
                        line.Type = QuoteType.Spread;
                        line.SemanticType = Level2LevelType.Spread;
                        line.IsUnrealizedArea = this.IsWithinUnrealizedArea(line.Price);
                    }
                }
            }

            // The caller already holds the lock, so the variant that does not lock is used to
            // write the unrealized value back onto the bound line after the lines were rewritten.
            SetUnrealizedTextUnsafe(this.unrealizedBoundPriceLevel, this.unrealizedValue);
        }

        /// <summary> Obtains indexes of the last ask and the last bid with non-zero price in given <paramref name="snapshot"/>. </summary>
        /// <param name="snapshot">A Level2 snapshot.</param>
        /// <param name="highestAskIndex">The index of the last Ask (maximal price) with non-zero Price, or -1.</param>
        /// <param name="lowestBidIndex">The index of the last Bid (minimal price) with non-zero Price, or -1.</param>
        /// <remarks> E.g. for snapshot [0: ask = 19.10, bid = 18.71], [1: ask = 19.12, bid = 18.71], [2: ask = 0, bid = 18.69], this methods returns 1 and 2. </remarks>
        private void GetSnapshotPriceBoundsIndexes(L2QuoteSnapShot snapshot, out int highestAskIndex, out int lowestBidIndex)
        {
            // Scans from the end and stops at the first index where both sides have been found.
            // Null lines are skipped. If either side is never found, both outputs are -1.
            int? highestAskIndexTemp = null;
            int? lowestBidIndexTemp = null;

            for (int i = snapshot.Quote.Length - 1; i >= 0; i--)
            {
                L2QuoteLine quote = snapshot.Quote[i];
                if (quote == null)
                {
                    continue;
                }

                if (!highestAskIndexTemp.HasValue && quote.Ask != null && quote.Ask.Price > 0)
                {
                    highestAskIndexTemp = i;
                }

                if (!lowestBidIndexTemp.HasValue && quote.Bid != null && quote.Bid.Price > 0)
                {
                    lowestBidIndexTemp = i;
                }

                if (highestAskIndexTemp.HasValue && lowestBidIndexTemp.HasValue)
                {
                    highestAskIndex = highestAskIndexTemp.Value;
                    lowestBidIndex = lowestBidIndexTemp.Value;
                    return;
                }
            }

            highestAskIndex = -1;
            lowestBidIndex = -1;
        }

        private static bool QuoteIsValid(PriceSizeTime quote)
        {
            // Levels with zero size or zero price count as absent.
            return quote != null && quote.Size > 0 && quote.Price > 0;
        }

        public void HandleRealizedPositionChanged(IPositionInfo position)
        {
            // Side is set before snapping because it decides the rounding direction. The bound
            // level depends on side, and the area flags depend on both, so the order of these
            // steps matters.
            this.BreakEvenLevel = position.AvgPrice;
            this.PositionSide = position.Side;
            AdjustBreakEvenLevel();
            AdjustUnrealizedBoundLevel();
            RecalculateUnrealizedArea();
            RaiseUpdated();
        }

        private void AdjustUnrealizedBoundLevel()
        {
            if (PositionSide == PositionSide.Flat)
            {
                SetUnrealizedBoundPriceLevel(null);
            }
            else if (PositionSide == PositionSide.Long)
            {
                // A long position is bounded by the best bid, and any other non-flat side by the
                // best ask. A flat position has no bound, so no line falls in the unrealized area.
                SetUnrealizedBoundPriceLevel(BestBidPrice);
            }
            else
            {
                SetUnrealizedBoundPriceLevel(BestAskPrice);
            }
        }

        private void SetUnrealizedBoundPriceLevel(double? newLevel)
        {
            var prevBoundLevel = this.unrealizedBoundPriceLevel;
            // Comparing nullable values treats null and null as equal, so a position that stays
            // flat does no work.
            bool forceTextReset = (prevBoundLevel != newLevel);
            this.unrealizedBoundPriceLevel = newLevel;

            if (forceTextReset)
            {
                // Clears the label on the old line and then writes the current value on the new
                // one, so only one line shows it at a time.
                SetUnrealizedText(prevBoundLevel, null);
                SetUnrealizedText(newLevel, this.unrealizedValue);
            }
        }

        public void HandleUnrealizedPositionChanged(double newUnrealized)
        {
            this.unrealizedValue = newUnrealized;
            // Updated is raised only when a ladder line actually took the value.
            if (SetUnrealizedText(this.unrealizedBoundPriceLevel, newUnrealized))
            {
                RaiseUpdated();
            }
        }

        private bool SetUnrealizedText(double? priceLevel, double? value)
        {
            // Returns false when there is no bound, before Init, or when the price is not on the
            // ladder.
            if(!priceLevel.HasValue)
            {
                return false;
            }

            lock (quoteLinesLocker)
            {
                QuoteLine quoteLine;
                if (orderedQuotesList != null && orderedQuotesList.TryGetLineAt(priceLevel.Value, out quoteLine))
                {
                    quoteLine.UnrealizedValue = value;
                    return true;
                }
            }

            return false;
        }

        private void SetUnrealizedTextUnsafe(double? priceLevel, double? value)
        {
            if (priceLevel.HasValue)
            {
                // No lock is taken or null check made on the list here, so this may only be called
                // while the lock is held and the ladder exists.
                QuoteLine boundPriceLine = this.orderedQuotesList.GetLineAt(priceLevel.Value);
                if (boundPriceLine != null)
                {
                    boundPriceLine.UnrealizedValue = value;
                }
            }
        }

        private void RecalculateUnrealizedArea()
        {
            // Quotes takes the lock, which covers the flag writes while the lines are enumerated.
            foreach (var line in this.Quotes)
            {
                line.IsUnrealizedArea = IsWithinUnrealizedArea(line.Price);
            }
        }

        private bool IsWithinUnrealizedArea(double price)
        {
            return price.IsWithin(this.BreakEvenLevel, this.unrealizedBoundPriceLevel);
        }

        public void HandleOrderUpdated(double price)
        {
            lock (quoteLinesLocker)
            {
                // Order updates that arrive before Init, or after Clear, are ignored.
                if (orderedQuotesList == null || tradingData == null)
                {
                    return;
                }

                var quoteLine = orderedQuotesList.GetLineAt(price);
                if (quoteLine == null)
                {
                    return;
                }

                var ordersOnPrice = tradingData.GetActiveLimitOrdersAtPrice(price);
                SetBuySellSizes(quoteLine, ordersOnPrice);
            }

            RaiseUpdated();
        }

        private static void SetBuySellSizes(QuoteLine line, IEnumerable<IReadonlyOrder> ordersOnPrice)
        {
            // Sizes are reset first so that orders that have disappeared stop counting. For
            // example, buy 100 New, buy 50 in another status and sell 30 give buy 150, sell 30 and
            // dragable true.
            line.BuyOrderSize = 0;
            line.SellOrderSize = 0;

            var hasDragableOrders = false;

            foreach (var order in ordersOnPrice)
            {
                // A single order in New status is enough to mark the line as having dragable
                // orders.
                hasDragableOrders = hasDragableOrders || order.Status == OrderStatus.New;
                long orderSize = order.RemainingQty;

                if (order.Side == Side.Buy)
                {
                    line.BuyOrderSize += orderSize;
                }
                else
                {
                    line.SellOrderSize += orderSize;
                }
            }

            line.HasDragableOrders = hasDragableOrders;
        }

        /// <summary>
        /// Stands in for a missing position when trading data returns null.
        /// </summary>
        private static readonly IPositionInfo emptyPosition = new PositionInfo(new Position());
    }

    public static class DoubleExtention
    {
        /// <summary>
        /// The range is inclusive and works in either order of the bounds. With priceA 10.10 and
        /// priceB 10.00, the prices 10.05 and 10.10 are inside and 10.11 is outside.
        /// </summary>
        public static bool IsWithin(this double price, double? priceA, double? priceB)
        {
            if (!priceA.HasValue || !priceB.HasValue)
            {
                return false; // we can't compare as one of prices is unknown
            }

            if (price > priceA.Value && price > priceB.Value)
            {
                return false;
            }

            if (price < priceA.Value && price < priceB.Value)
            {
                return false;
            }

            return true;
        }
    }
}
