/*
 * Applies a per-symbol rule to two order types given by a derived class. An order of either type
 * passes only if this validator has not recorded a filled order on the opposite side of the same
 * symbol. Passing orders are kept in a concurrent map keyed by order id. Their Status is read when
 * later orders are checked. Orders of any other type return null, which means no objection.
 */
using Jalvivex.Common.Transport.Tcp;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using NLog;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Risks.RiskManagement.UsSpecific
{
    public abstract class AbstractSpecialOrderValidator : IOrderValidator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly OrderType type1;
        private readonly OrderType type2;

        private readonly IDictionary<string, Order> registeredOrders = new ConcurrentDictionary<string, Order>();

        protected AbstractSpecialOrderValidator(OrderType type1, OrderType type2)
        {
            this.type1 = type1;
            this.type2 = type2;
        }

        public ValidationResult Validate(Order order, IValidationContext context)
        {
            // Orders of other types fall outside this rule. They are not recorded and cannot block
            // later orders.
            if (order.OrderType != type1 && order.OrderType != type2)
            {
                return null;
            }

            // Only accepted orders are recorded. A rejected order is never stored and so never
            // counts against later orders.
            if (HasNoOtherSideOrders(order))
            {
                // An order with the same id validated again replaces the stored instance.
                registeredOrders[order.Id] = order;
                return null;
            }

            logger.Trace("Reject - {0} {1} {2}", order.ToString(), order.RejectMessage, order.RejectReason);
            return new ValidationResult(RejectReasons.ReplaceOrdersNotAllowed,
                Strings.T("Not permitted to place {0} order on this Symbol", new object[] {order.OrderType}));
        }

        private bool HasNoOtherSideOrders(Order res)
        {
            int count;
            if (res.Side == Side.Buy)
            {
                // Example: a Buy on symbol X counts recorded non-Buy orders on X whose status is
                // Filled. One such match gives a count of 1 and the order is rejected.
                count = registeredOrders.Values
                    .Where(ord => ord.Side != Side.Buy && ord.Symbol == res.Symbol && ord.Status == OrderStatus.Filled)
                    .Count();
            }
            else
            {
                count = registeredOrders.Values
                    .Where(ord => ord.Side == Side.Buy && ord.Symbol == res.Symbol && ord.Status == OrderStatus.Filled)
                    .Count();
            }

            return count == 0;
        }
    }
}
