/*
 * Requires order quantities on US-based markets to be multiples of 10, logging a trace line for
 * each rejection. A closing order for the whole position, by absolute size, is exempt: with a
 * position of -25, buying 25 to close passes, while buying 15 is rejected.
 */
using System;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public class SmartHedgeValidator : IOrderValidator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (!SymbolUtils.UsBasedMarkets.Contains(order.Market))
                return null;

            if (context.IsClosingOrder && order.Qty == Math.Abs(context.PositionQty))
                return null;

            if (order.Qty %10 != 0)
            {
                logger.Trace("Order {0} rejected because is not divisible by 10", order);
                return new ValidationResult(RejectReasons.CommonAllocationOrderQtyMustBeMultipleOfTen, 
                    Strings.T("Qty should be divisible by 10")
                );
            }
            return null;
        }
    }
}
