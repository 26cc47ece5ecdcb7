/*
 * Groups the order table view model's Bg calls, and all seven are marked IsAsync. They cover
 * loading existing orders, handling order updates and execution resets, applying frontend
 * settings, cancelling all orders, and cancelling or force-cancelling a list of selected rows.
 */
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public interface IOrderTableControlWpfViewModelBg
    {
        [IsAsync]
        void LoadExistingOrders();

        [IsAsync]
        void OnExecutionQueryServiceOrderUpdated(object sender, OrderUpdatedEventArgs e);

        [IsAsync]
        void OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e);

        [IsAsync]
        void ApplySettingsImpl(IOrdersControlSettingsFrontend newsettings);

        [IsAsync]
        void CancelAllOrders();

        [IsAsync]
        void CancelOrders(IList<OrdersRow> selectedOrders);

        /// <summary>
        /// Takes the same IList&lt;OrdersRow&gt; of selected rows as CancelOrders.
        /// </summary>
        [IsAsync]
        void ForceCancelOrders(IList<OrdersRow> selectedOrders);
    }
}
