/*
 * Values a position from its Level 1 quote. It picks a last price, turns the price move into money
 * with the quote's step price and price increment, and bundles day PnL figures into
 * PositionUnrealizedValues. The last price is the mark price when enabled, then the bid for longs
 * or the ask for shorts within the quote's limits, and otherwise the average price. Odd quote
 * timestamps are only logged.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;
using System;
using Jalvivex.Common.Utils;

namespace Jalvivex.Risks
{
    public class PositionResults : IPositionResults
    {
        private readonly ILevel1Provider _level1Provider;
        private readonly MajorMarkets _market;
        private readonly bool _useMarkPrice;
        /// <summary>
        /// Time of day, 08:30, before which a bid or ask on a US-based market is reported as
        /// pre-market.
        /// </summary>
        private static readonly TimeSpan UsMarketPremarketTime = TimeSpan.FromHours(8).Add(TimeSpan.FromMinutes(30));
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        public PositionResults(ILevel1Provider level1Provider, MajorMarkets market, bool useMarkPrice = false)
        {
            _level1Provider = level1Provider;
            _market = market;
            _useMarkPrice = useMarkPrice;
        }

        private Level1Quote FindLevel1Quote(string symbol)
        {
            Level1Quote q;
            var found = _level1Provider.TryGetLevel1Quote(symbol, _market, out q);

            return found ? q : null;
        }

        /// <summary>
        /// Yields 0 for a flat position or a missing quote instead of throwing; otherwise defers to
        /// the quote-based overload.
        /// </summary>
        public double GetUnrealized(IReadonlyPosition pos)
        {
            if (pos.Qnty == 0)
            {
                return 0;
            }

            var q = FindLevel1Quote(pos.Symbol);

            if (q == null)
            {
                return 0;
            }

            return GetUnrealized(pos, q);
        }

        /// <summary>
        /// Only writes warnings and never changes the price: zero size means a close-storage price,
        /// an early US time means pre-market, and a quote time later than the current local market
        /// time of day is also reported.
        /// </summary>
        private void CheckPriceSizeTime(PriceSizeTime priceSizeTime, string symbol, bool isBid)
        {
            var bidAsk = isBid ? "Bid" : "Ask";
            if (priceSizeTime.Size == 0)
            {
                logger.Warn("{0} {1} for {2} is taken from close price storage", bidAsk, priceSizeTime, symbol);
            }
            else if (_market.IsUsBasedMarket() && priceSizeTime.Time < UsMarketPremarketTime)
            {
                logger.Warn("{0} {1} for {2} is from pre-market", bidAsk, priceSizeTime, symbol);
            }

            var localMarketTime = Jalvivex.Common.MarketDateTime.MarketTimeZones.ConvertUtcToLocalMarketTime(DateTimeOffset.UtcNow.DateTime, _market);
            var time = localMarketTime.TimeOfDay;
            if (time < priceSizeTime.Time)
            {
                logger.Warn("{0} {1} for {2} is older than current time {3}", bidAsk, priceSizeTime, symbol, time);
            }
        }

        private double GetLastPrice(IReadonlyPosition pos, Level1Quote l1Q)
        {
            if (l1Q.Quote == null)
            {
                return pos.AvgPrice;
            }

            if (_useMarkPrice && l1Q.Quote.MarkPrice.HasValue)
            {
                return l1Q.Quote.MarkPrice.Value;
            }

            // Long positions take the bid, raised to at least MinPrice: a bid of 0 with MinPrice 5
            // gives 5, while bid and MinPrice both 0 fall through to the average price.
            if (pos.Qnty > 0 && l1Q.Quote.Bid != null && l1Q.Quote.Bid.Price + l1Q.MinPrice > 0)
            {
                CheckPriceSizeTime(l1Q.Quote.Bid, l1Q.Symbol, true);

                var bid = l1Q.Quote.Bid.Price;
                return Math.Max(l1Q.MinPrice, bid);
            }

            // Short positions take the ask, capped at MaxPrice unless MaxPrice is 0: ask 12 with
            // MaxPrice 10 gives 10, and with MaxPrice 0 it gives 12.
            if (pos.Qnty < 0 && l1Q.Quote.Ask != null && l1Q.Quote.Ask.Price + l1Q.MaxPrice > 0)
            {
                CheckPriceSizeTime(l1Q.Quote.Ask, l1Q.Symbol, false);

                var ask = l1Q.Quote.Ask.Price;
                var max = l1Q.MaxPrice;
                return max == 0 ? ask : Math.Min(max, ask);
            }

            return pos.AvgPrice;
        }

        public double GetUnrealized(IReadonlyPosition pos, Level1Quote level1Quote)
        {
            // Price times qty minus signed aggregated executions. Long 100 at 10.50 with 1000
            // aggregated gives 50. Short -100 at 9.80 with 1000 gives 20.
            var unrealizedInPriceUnits = GetLastPrice(pos, level1Quote) * pos.Qnty - Math.Sign(pos.Qnty) * pos.AggregatedExecutions;

            // A zero or negative scale would divide by zero or flip the sign, so the position is
            // valued at 0 and an error is logged.
            if (level1Quote.StepPrice <= 0 || level1Quote.PriceIncrement <= 0)
            {
                logger.Error("Level1 quote for open position {0} has underfined stepPrice or priceIncrement: {1}", pos.Symbol, level1Quote);
                return 0;
            }

            // Converts price units to money: 50 price units with StepPrice 12.5 and PriceIncrement
            // 0.25 give 12.5 * 50 / 0.25 = 2500.
            return level1Quote.StepPrice * unrealizedInPriceUnits / level1Quote.PriceIncrement;
        }

        /// <summary>
        /// Without a usable quote, the last price stays 0 and the position's stored Unrealized is
        /// reused.
        /// </summary>
        public PositionUnrealizedValues GetPositionUnrealizedValues(IReadonlyPosition position)
        {
            double lastPrice = 0;
            var hasQuote = false;
            var unrealized = position.Unrealized;
            try
            {
                if (_level1Provider.TryGetLevel1Quote(position.Symbol, _market, out var level1Quote) &&
                    level1Quote != null)
                {
                    lastPrice = GetLastPrice(position, level1Quote);
                    hasQuote = true;
                    unrealized = GetUnrealized(position, level1Quote);
                }
            }
            catch (Level1QuoteUndefinedException)
            {
            }

            var grossDayPnL = position.RealizedGross + unrealized;
            var totalNetDayPnL = grossDayPnL - position.Fees;
            // Signed per-unit move from the average price: a long at 10.00 with last 10.50 gives
            // 0.5, and a short at 9.80 with last 9.90 gives -0.1; rounding to 10 places trims
            // floating-point residue.
            var unrealizedPnLinTicks = hasQuote ? Math.Round(Math.Sign(position.Qnty) * (lastPrice - position.AvgPrice), 10) : 0;
            // Drawdown from the best gross PnL, never negative: Best 300 and gross 250 give 50.
            var lossFromTop = Math.Max(0, position.Best - grossDayPnL);

            return new PositionUnrealizedValues(lastPrice, unrealized, grossDayPnL, totalNetDayPnL, unrealizedPnLinTicks, lossFromTop);
        }
    }

}
