/*
 * US checks tied to borrow state and the uptick rule, all skipped when the trader has an own
 * account. Hard-to-borrow sells and shorts must stay within the locate limit, and easy-to-borrow
 * market-on-close sells are refused while the quote has the uptick rule enabled. A preprocessor
 * turns closing market short sales back into plain sells when the exchange position and quote
 * allow it.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public class SellOrShortOnHardToBorrowValidator : IOrderValidator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (context.HasOwnAccount)
                return null;
            if (context.BorrowState != BorrowState.HTB)
                return null;
            // Any side other than Sell or SellShort needs no locate.
            if (order.Side != Side.Sell && order.Side != Side.SellShort)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Locates ok because not SELL/SHORT: {0}", order.ToString());
                }

                return null;
            }

            var usedLocateIfAccepted = context.UsedLocateIfAccepted;

            // A null used-locate value never passes, however large MaxLocate is. For example, with
            // MaxLocate 1000, an order bringing used locates to 800 passes, and one bringing them
            // to 1200 is rejected.
            if (usedLocateIfAccepted != null && usedLocateIfAccepted <= context.MaxLocate)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Locates ok because max locate is {0} but used locate if accepted is {1}: {2}", context.MaxLocate, usedLocateIfAccepted, order.ToString());
                }

                return null;
            }

            var reason = RejectReasons.LocatesExceeded;
            LocalizedString message = null;

            // The reason is always LocatesExceeded; only the message varies, and it names the
            // limit only when MaxLocate is positive.
            if (context.MaxLocate > 0)
            {
                if (usedLocateIfAccepted == null)
                {
                    message = Strings.T("Order side {0} is invalid, something went wrong, so locate limit {1} probably exceeded", order.Side, context.MaxLocate);
                }
                else
                {
                    message = Strings.T("Order side {0} is invalid, locate limit {1} exceeded", order.Side, context.MaxLocate);
                }
            }

            if (message == null)
            {
                message = Strings.T("Order side {0} is invalid", order.Side);
            }

            logger.Debug("Reject - {0} {1} {2}", order.ToString(), message, reason);
            return new ValidationResult(reason, message);
        }
    }

    public class UptickRuleValidator : IOrderValidator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (context.HasOwnAccount)
                return null;
            if (context.BorrowState != BorrowState.ETB)
                return null;
            // Every side except Buy continues, so both Sell and SellShort can be refused here.
            if (order.Side == Side.Buy) return null;
            if (order.OrderType != OrderType.MarketOnClose) return null;
            if (context.CurrentLevel1 == null) return null;
            if (!context.CurrentLevel1.IsUpTickRuleEnabled) return null;

            logger.Trace("Reject - {0} {1} {2}", order.ToString(), order.RejectMessage, order.RejectReason);
            return new ValidationResult(RejectReasons.UptickRuleValidationError, Strings.T("MOC not permitted. UptickRule"));
        }
    }

    public class MarketShortsPreprocessor : IPreProcessor
    {
        public void Process(Order order, IValidationContext context)
        {
            if (context.HasOwnAccount)
                return;
            if (!context.IsClosingOrder) return;
            if (order.OrderType != OrderType.Market) return;
            if (order.Side != Side.SellShort) return;

            var position = context.TraderPosition;
            var exchangeQuantity = context.GetExchangePositionSync()?.Quantity;
            // A known exchange quantity that is zero or negative, or smaller than the local
            // position quantity, leaves the order as SellShort. For example, a position of 100
            // with 60 on the exchange stays short, while 100 on the exchange goes on to the next
            // check.
            if (exchangeQuantity != null && (exchangeQuantity <= 0 || exchangeQuantity < position.Qnty))
                return;

            // When the quote and borrow state are both known, SellShort is kept if the uptick rule
            // is off and the symbol is not HTB. If either is missing, the order becomes Sell.
            if (context.CurrentLevel1 != null && context.BorrowState != null)
            {
                if (!context.CurrentLevel1.IsUpTickRuleEnabled && context.BorrowState != BorrowState.HTB)
                    return;
            }

            order.Side = Side.Sell;
        }
    }
}
