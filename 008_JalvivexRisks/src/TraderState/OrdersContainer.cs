/*
 * Stores orders by id and, in a second index, by symbol then id, so per-symbol questions avoid
 * scanning all orders. Save and RemoveById keep both maps in step. The quantity queries sum the
 * remaining quantity of active orders on the same symbol, leaving out the order being checked.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Risks.TraderState
{
    public class OrdersContainer
    {
        private readonly ConcurrentDictionary<string, Order> _orders = new ConcurrentDictionary<string, Order>();

        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Order>> _symbolToOrders = new ConcurrentDictionary<string, ConcurrentDictionary<string, Order>>();
        public IEnumerable<IReadonlyOrder> Orders => _orders.Values;

        /// <summary>
        /// The order passed in is excluded by reference, so a stored order can be checked against
        /// the others; an unknown symbol gives 0.
        /// </summary>
        public long GetOrdersQtyLeftToBuy(IReadonlyOrder res)
        {
            var symbOrders = FindAllForSymbol(res.Symbol);
            if (symbOrders == null)
            {
                return 0;
            }

            return symbOrders.Where(ord => ord.IsActive && ord.Side == Side.Buy && !ReferenceEquals(res, ord)).Sum(ord => ord.RemainingQty);
        }

        public long GetOrdersQtyLeftToSell(IReadonlyOrder res)
        {
            var symbOrders = FindAllForSymbol(res.Symbol);
            if (symbOrders == null)
            {
                return 0;
            }
            // Sell-side remainders come back negative: sells with 100 and 50 left give -150.
            return -1 * symbOrders.Where(ord => ord.IsActive && ord.Side != Side.Buy && !ReferenceEquals(res, ord)).Sum(ord => ord.RemainingQty);
        }

        public bool HasActiveOrders(string symbol)
        {
            var orders = FindAllForSymbol(symbol);
            return orders != null && orders.Any(ord => ord.IsActive);
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Order FindOrder(string id)
        {
            Order ord;
            _orders.TryGetValue(id, out ord);

            return ord;
        }

        /// <summary>
        /// Saving an existing id replaces the entry in both maps; the two writes are separate
        /// steps, not one atomic change.
        /// </summary>
        public void Save(Order order)
        {
            _orders.AddOrUpdate(order.Id, order, (key, value) => order);
            var symbOrders = _symbolToOrders.GetOrAdd(order.Symbol, k => new ConcurrentDictionary<string, Order>());
            symbOrders.AddOrUpdate(order.Id, order, (k, p) => order);
        }

        public void Clear()
        {
            _orders.Clear();
            _symbolToOrders.Clear();
        }

        /// <summary>
        /// Null means the symbol was never saved or was cleared; after RemoveById empties a symbol
        /// its inner map stays, so the result is an empty sequence instead.
        /// </summary>
        public IEnumerable<IReadonlyOrder> FindAllForSymbol(string symbol)
        {
            ConcurrentDictionary<string, Order> symbOrders;

            return _symbolToOrders.TryGetValue(symbol, out symbOrders) ? symbOrders.Values : null;
        }

        public void RemoveById(string orderId)
        {
            Order order;
            if (!_orders.TryRemove(orderId, out order))
            {
                return;
            }

            ConcurrentDictionary<string, Order> symbOrders;
            if (!_symbolToOrders.TryGetValue(order.Symbol, out symbOrders))
            {
                return;
            }

            Order removed;
            symbOrders.TryRemove(orderId, out removed);
        }
    }
}
