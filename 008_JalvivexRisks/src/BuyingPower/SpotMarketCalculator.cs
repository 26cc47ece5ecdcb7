/*
 * Computes spot-market buying power. An active order costs its remaining quantity times a price
 * taken from the order or the current level 1 quote, positions add their stored UsedBuyingPower,
 * and opposite-side orders that reduce an open position are subtracted. Every active order is
 * priced through GetPriceForBuyingPower, which throws when the needed quote side is missing, so
 * one symbol without data fails the whole total.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.Risks.BuyingPower
{
    public class SpotMarketCalculator : IBuyingPowerCalculator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ILevel1Provider _level1Provider;
        private readonly MajorMarkets _market;

        public SpotMarketCalculator(
            ILevel1Provider level1Provider,
            MajorMarkets market)
        {
            _level1Provider = level1Provider;
            _market = market;
        }

        /// <summary>
        /// Example: 100 shares remaining on a buy limit at 9.50 with ask 10 cost 950.
        /// </summary>
        public double GetOrderBuyingPower(IReadonlyOrder order)
        {
            return order.RemainingQty * GetPriceForBuyingPower(order);
        }

        public double GetPositionCost(Position position)
        {
            return position.AggregatedExecutions;
        }

        public double GetUsedBuyingPower(IBuyingPowerParts traderState)
        {
            var totalBP = traderState.Positions.Select(pos => pos.UsedBuyingPower).Sum();
            var ordersBp = traderState.Orders.Where(ord => ord.IsActive).Select(GetOrderBuyingPower).Sum();
            // Positions plus all active orders; the loop below subtracts, per position, the
            // opposite-side orders that reduce it.
            var nonDecreasingOrdersBp = totalBP + ordersBp;
            foreach (Position pos in traderState.Positions)
            {
                if (pos.Qnty == 0)
                {
                    continue;
                }

                var decreasingOrders = traderState.Orders
                    .Where(ord => ord.IsActive && ord.Symbol == pos.Symbol &&
                                  IsOppositeSide(pos.Qnty, ord.Side)).ToList();
                // Opposite-side quantity up to twice the unsigned position size is discounted;
                // anything beyond that keeps its buying power.
                var posQty = 2 * pos.GetUnsignedQty();
                List<Order> decreasingOrdersUsed = new List<Order>();
                foreach (Order ord in decreasingOrders)
                {
                    // decQ is the running remaining quantity, including this order, minus that
                    // cap. Example: long 100 (cap 200) with sells of 150 then 100. The first gives
                    // -50 and is taken whole; the second gives 50, so a clone with Qty cut by 50
                    // is taken and the scan stops.
                    long decQ = decreasingOrdersUsed.Select(order => order.RemainingQty).Sum() + ord.RemainingQty - posQty;
                    if (decQ == 0)
                    {
                        decreasingOrdersUsed.Add(ord);
                        break;
                    }

                    if (decQ < 0)
                    {
                        decreasingOrdersUsed.Add(ord);
                    }
                    else
                    {
                        var ordCopy = ord.Clone();
                        ordCopy.Qty -= decQ;
                        decreasingOrdersUsed.Add(ordCopy);
                        break;
                    }
                }

                nonDecreasingOrdersBp -= decreasingOrdersUsed.Select(GetOrderBuyingPower).Sum();
            }

            return nonDecreasingOrdersBp;
        }

        private double GetPriceForBuyingPower(IReadonlyOrder order)
        {
            var level1Quote = Level1QuoteResubscribeProvider.GetLevel1Quote(_level1Provider, _market, order.Symbol);

            // Buys need the ask and all other sides need the bid; a missing quote or missing
            // needed side is logged and throws Level1QuoteUndefinedException.
            if (level1Quote.Quote == null || order.Side != Side.Buy && level1Quote.Quote.Bid == null || order.Side == Side.Buy && level1Quote.Quote.Ask == null)
            {
                logger.Error("[SpotMarketCalculator] GetPriceForBuyingPower Level1QuoteUndefined quote: {0} order: {1}", level1Quote, order);
                throw new Level1QuoteUndefinedException(order.Symbol, "no data");
            }


            double price = 0;

            // Unlisted types, such as Market, keep price 0 and fall back to the quote below.
            switch (order.OrderType)
            {
                case OrderType.Limit:
                case OrderType.PegMidPoint:
                case OrderType.MidPrime:
                case OrderType.Pegged:
                case OrderType.StopLimit:
                    price = order.Price;
                    break;
                case OrderType.Stop:
                    price = order.TriggerPrice;
                    break;
            }

            if (order.Side == Side.Buy)
            {
                if (price <= 0)
                {
                    return level1Quote.Quote.Ask.Price;
                }

                // Example: with ask 10, a buy stop at 9.50 is priced at 10, while a buy limit at
                // 9.50 stays 9.50.
                if (order.OrderType == OrderType.Stop && price < level1Quote.Quote.Ask.Price)
                {
                    return level1Quote.Quote.Ask.Price;
                }

                return price;
            }
            else
            {
                // Example: with bid 10, a sell limit at 9 is priced at 10, while a sell stop keeps
                // its trigger price.
                if (price < level1Quote.Quote.Bid.Price && order.OrderType != OrderType.Stop)
                {
                    return level1Quote.Quote.Bid.Price;
                }

                return price;
            }
        }

        /// <summary>
        /// Zero quantity matches no side; for a long, any side other than Buy counts as opposite.
        /// </summary>
        private bool IsOppositeSide(long qty, Side side)
        {
            return (qty > 0 && side != Side.Buy) || (qty < 0 && side == Side.Buy);
        }
    }
}
