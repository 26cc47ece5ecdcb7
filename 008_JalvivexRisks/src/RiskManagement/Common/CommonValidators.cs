/*
 * Basic order checks, each returning a ValidationResult to reject or null to pass. They cover
 * trader blocking, a closing-orders-only mode, and the order's own fields; the field checks need
 * no context and can also be called through the static Validate.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.Risks.RiskManagement.Common
{
    public class BlockedUserValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (context.TraderParams.IsBlocked)
            {
                return new ValidationResult(RejectReasons.OrderNotAllowedForTrader, null);
            }
            return null;
        }
    }

    public class ClosingOrdersValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            if (!context.IsClosingOrder && context.IsCloseOrdersOnly)
            {
                return new ValidationResult(RejectReasons.OnlyClosingOrdersAllowed, null);
            }
            // A closing order leaves through StopValidationException instead of returning null.
            // The throw comes only after the closing-only check above, so closing orders never get
            // that rejection.
            if (context.IsClosingOrder)
                throw new StopValidationException();

            return null;
        }
    }

    public class GeneralOrderValidator : IOrderValidator
    {
        public ValidationResult Validate(Order order, IValidationContext context)
        {
            return Validate(order);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: missing identifiers or an
        /// Unknown type, then zero quantity, unknown market, price rules by order type, and an
        /// empty segment. For example, a StopLimit order with price 10 and trigger price 0 passes
        /// the limit check and fails the trigger check.
        /// </summary>
        public static ValidationResult Validate(Order order)
        {
            if (string.IsNullOrEmpty(order.Id) ||
                string.IsNullOrEmpty(order.Symbol) ||
                string.IsNullOrEmpty(order.TraderId) ||
                order.OrderType == OrderType.Unknown)
            {
                return new ValidationResult(RejectReasons.OrderValidationError, null);
            }

            if (order.Qty == 0)
            {
                return new ValidationResult(RejectReasons.InvalidSecurity, null);
            }

            if (order.Market == MajorMarkets.Unknown)
                return new ValidationResult(RejectReasons.InvalidDestination, null);

            if (order.OrderType == OrderType.Market)
            {
                // A market order must carry a price of exactly 0.0; any other value is rejected.
                if (!order.Price.Equals(0.0))
                {

                    return new ValidationResult(RejectReasons.LimitOrderWithoutLimitPrice, null);
                }
            }

            if (order.OrderType == OrderType.Limit || order.OrderType == OrderType.StopLimit)
            {
                if (order.Price <= 0)
                {
                    return new ValidationResult(RejectReasons.LimitOrderWithoutLimitPrice, null);
                }
            }

            // StopLimit needs both the positive price checked above and a positive trigger price
            // here.
            if (order.OrderType == OrderType.Stop || order.OrderType == OrderType.StopLimit)
            {
                if (order.TriggerPrice <= 0)
                {
                    return new ValidationResult(RejectReasons.LimitOrderWithoutLimitPrice, null);
                }
            }

            if (order.SegmentId == Guid.Empty)
            {
                return new ValidationResult(RejectReasons.SegmentIsNotSet, null);
            }

            return null;
        }
    }
}
