/*
 * Limit checks that compare an order with the trader's configured risk parameters held in the
 * validation context. They cover buying power by session, share limits, open positions, stop loss,
 * subordinate limits and market-on-close night buying power. Several read OrderBuyingPower or
 * UsedBuyingPower, which can throw Level1QuoteUndefinedException; those validators turn that into
 * a Level1QuoteUndefined rejection. Each returns null to pass, or a ValidationResult carrying the
 * first failing reason.
 */
using System;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.RiskManagement.Limits
{
    public class BuyingPowerValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            double orderBuyingPower;
            double usedBuyingPower;
            // Both values are read inside the try because either may need a level 1 quote; no
            // limit is checked without them.
            try
            {
                orderBuyingPower = context.OrderBuyingPower;
                usedBuyingPower = context.UsedBuyingPower;
            }
            catch (Level1QuoteUndefinedException)
            {
                return new ValidationResult(RejectReasons.Level1QuoteUndefined,
                    Strings.T("Level 1 quote undefined"));
            }

            var sessionState = context.CurrentTradingSessionState;
            // Outside the main session, the used amount plus this order must fit within NightBP.
            // During the main session, only the order is compared with what is left of DayBP.
            if (sessionState != MarketTradingSessionState.MainSession)
            {
                if (usedBuyingPower + orderBuyingPower > context.TraderParams.NightBP)
                {
                    return new ValidationResult(RejectReasons.TooMuchReservedNightPower,
                        Strings.T("It’s {0}. You can only reduce positions",
                            sessionState));
                }
            }
            else
            {
                // Subtracting in decimal keeps binary floating-point noise out of the remaining
                // amount shown to the trader. For example, DayBP 1000 and used 400.5 leave 599.5,
                // so an order needing 600 is rejected with Maximum 599.5.
                var freeBp = (double)((decimal)context.TraderParams.DayBP - (decimal)usedBuyingPower);
                if (orderBuyingPower > freeBp)
                {
                    return new ValidationResult(RejectReasons.TooMuchReservedBp,
                        Strings.T("Not enough buying power. Maximum {0}", freeBp));
                }
            }
            return null;
        }
    }

    public class OrderShareLimitValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (order.Qty > context.TraderParams.OrderShareLimit)
                return new ValidationResult(RejectReasons.OrderShareLimit, null);
            return null;
        }
    }

    public class PositionShareLimitValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            long currentQuantity = 0;
            if (context.TraderPosition != null)
            {
                currentQuantity = context.TraderPosition.Qnty;
            }

            long orderShares;
            long leftSharesForBidOrOffer;

            // Buys count positive and sells negative, and each side adds the quantity still left
            // on that side from the context. For example, with position 100 and QtyLeftToBuy 50,
            // buying 100 gives |50 + 100 + 100| = 250, which is rejected when PositionShareLimit
            // is 200.
            if (order.Side == Side.Buy)
            {
                orderShares = order.Qty;
                leftSharesForBidOrOffer = context.QtyLeftToBuy;
            }
            else
            {
                orderShares = -1 * order.Qty;
                leftSharesForBidOrOffer = context.QtyLeftToSell;
            }

            long maxBook = context.TraderParams.PositionShareLimit;

            // The absolute value makes the limit apply to long and short totals alike.
            if (Math.Abs(leftSharesForBidOrOffer + orderShares + currentQuantity) > maxBook)
            {
                return new ValidationResult(RejectReasons.PositionShareLimit,
                    Strings.T("Limit per position is {0} shares. If you need more, please contact support",
                        maxBook));
            }

            return null;
        }
    }

    public class MaxOpenPositionsValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            // When the context reports usages, the open-position limit is not checked at all.
            if (context.HasUsages)
                return null;

            var openPositionsLimit = context.TraderParams.MaxOpenPositions;
            // Reaching the limit is enough to reject. With MaxOpenPositions 5 and 5 positions
            // open, the order fails, and a limit of 0 rejects every order that gets here.
            if (context.OpenTraderPositionsCount >= openPositionsLimit)
            {
                return new ValidationResult(RejectReasons.MaxOpenPositions,
                    Strings.T("Maximum {0} open positions. Deposit to open more positions",
                        openPositionsLimit));
            }

            return null;
        }
    }

    public class PriceNotPresentValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            double orderBuyingPower;
            try
            {
                orderBuyingPower = context.OrderBuyingPower;
            }
            catch (Level1QuoteUndefinedException)
            {
                return new ValidationResult(RejectReasons.Level1QuoteUndefined,
                    Strings.T("Level 1 quote undefined"));
            }

            // A reverting order passes with any buying power, but it still needs a level 1 quote
            // for the read above.
            if (context.IsRevertingOrder == false && orderBuyingPower <= 0)
            {
                return new ValidationResult(RejectReasons.PriceNotPresent, null);
            }
            return null;
        }
    }

    public class StopLossValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            // Closing orders are never rejected here, even past the loss limit.
            if (context.IsClosingOrder)
                return null;

            var todaysPnl = context.NetDayPnL;
            // Net day P&L is used unless the risk style is Gross. The limit is inclusive: with
            // StopLoss 500, a P&L of exactly -500 already rejects.
            if (context.TraderParams.RiskStyle == RiskManagementStyle.Gross)
            {
                todaysPnl = context.GrossDayPnL;
            }

            if (todaysPnl <= -1 * context.TraderParams.StopLoss)
            {
                return new ValidationResult(RejectReasons.StopLossValidationError, null);
            }

            return null;
        }
    }

    public class SubordinateBuyingPowerValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            double orderBuyingPower;
            double usedBuyingPower;
            try
            {
                orderBuyingPower = context.OrderBuyingPower;
                usedBuyingPower = context.UsedBuyingPower;
            }
            catch (Level1QuoteUndefinedException)
            {
                return new ValidationResult(RejectReasons.Level1QuoteUndefined,
                    Strings.T("Level 1 quote undefined"));
            }

            // Uses the same session split as BuyingPowerValidator, but against the subordinate
            // trader's limits. In both sessions, the used amount plus this order is compared
            // directly, with no decimal step.
            if (context.CurrentTradingSessionState != MarketTradingSessionState.MainSession)
            {
                if (usedBuyingPower + orderBuyingPower > context.SubordinateTraderParams.NightBP)
                {
                    return new ValidationResult(RejectReasons.SubordinateTraderNightBuyingPowerExceeded, null);
                }
            }
            else
            {
                if (usedBuyingPower + orderBuyingPower > context.SubordinateTraderParams.DayBP)
                {
                    return new ValidationResult(RejectReasons.SubordinateTraderBuyingPowerExceeded, null);
                }
            }

            return null;
        }
    }

    public class MarketOnCloseValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            // Only market-on-close orders are checked; all others pass at once, before any
            // buying-power read can throw.
            if (order.OrderType != OrderType.MarketOnClose)
                return null;
            double newMarketOnCloseBPUsed;
            double orderBuyingPower;
            try
            {
                newMarketOnCloseBPUsed = context.MarketOnCloseBPUsed;
                orderBuyingPower = context.OrderBuyingPower;
            }
            catch (Level1QuoteUndefinedException)
            {
                return new ValidationResult(RejectReasons.Level1QuoteUndefined,
                    Strings.T("Level 1 quote undefined"));
            }
            // This is what remains of NightBP after market-on-close use so far. For example,
            // NightBP 5000 with 3000 used leaves 2000, so an order needing 2500 is rejected.
            var nightBP = (double)((decimal) context.TraderParams.NightBP - (decimal)newMarketOnCloseBPUsed);
            if (orderBuyingPower > nightBP)
            {
                return new ValidationResult(RejectReasons.TooMuchReservedNightPower,
                    Strings.T("Not enough night buying power. Maximum {0}", nightBP));
            }
            return null;
        }
    }
}
