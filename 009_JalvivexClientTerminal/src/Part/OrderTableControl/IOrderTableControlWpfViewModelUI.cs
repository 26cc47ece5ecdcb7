/*
 * UI-side order table calls built on IFilterableUI. Only ShowReplaceOrderFormImpl carries IsAsync;
 * the insert and both remove methods do not.
 */
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public interface IOrderTableControlWpfViewModelUI : IFilterableUI
    {
        [IsAsync]
        void ShowReplaceOrderFormImpl(OrdersRow order);

        void InsertOrder(OrdersRow row);

        void RemoveOrder(OrdersRow row);

        /// <summary>
        /// Takes both the index and the row, unlike RemoveOrder, which takes only the row.
        /// </summary>
        void RemoveOrderAt(int index, OrdersRow row);
    }
}
