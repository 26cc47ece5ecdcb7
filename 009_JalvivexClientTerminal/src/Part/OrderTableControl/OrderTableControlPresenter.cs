/*
 * Connects an order table view to its trading services. The constructor passes the table mode and
 * every provider it receives to the view's view model in one Init call, and keeps only the view
 * and the mode for itself. Settings changes and filter text go straight through to that view
 * model. HandleViewDestroyed disposes the view.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.ReplaceOrderForm;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientTerminal.Part.OrderTableControl
{
    public class OrderTableControlPresenter : IDisposablePresenter
    {
        private readonly IOrderTableControlView view;
        private readonly OrderTableMode orderTableMode;

        public OrderTableControlPresenter(IOrderTableControlView view,
            OrderTableMode orderTableMode,
            ILevel1PushProvider level1Provider,
            ICurrentUserService currentUserService,
            IExecutionQueryService executionQueryService,
            IExecutionCommandService executionCommandService,
            ReplaceOrderFormService replaceOrderFormService,
            IResetExecutionService resetExecutionService,
            IExecutionServiceRouter executionServiceRouter,
            ITradeStateProvider tradeStateProvider,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            INativeAccountIdProvider nativeAccountIdProvider,
            ITickerInfoProvider tickerInfoProvider)
        {
            this.view = view;
            this.orderTableMode = orderTableMode;
            // Init runs inside the constructor, so the view model is already set up by the time
            // ApplySettings or SetFilter can be called on this presenter.
            view.ViewModel.Init(
                orderTableMode,
                level1Provider,
                currentUserService,
                executionQueryService,
                executionCommandService,
                replaceOrderFormService,
                resetExecutionService,
                executionServiceRouter,
                tradeStateProvider,
                traderParametersProvider,
                nativeAccountIdProvider,
                tickerInfoProvider);
        }

		/// <summary>
		/// Returns the mode fixed at construction; the backing field is readonly, so it never
		/// changes for this instance.
		/// </summary>
		public OrderTableMode Mode => this.orderTableMode;

		public void HandleViewDestroyed()
        {
			// Disposing the view is the only cleanup this presenter does, because it makes no
			// event subscriptions of its own.
			view.Dispose();
		}

        public void ApplySettings(IOrdersControlSettingsFrontend newSettings)
        {
            this.view.ViewModel.ApplySettings(newSettings);
        }

        public void SetFilter(string filter)
        {
            this.view.ViewModel.SetFilter(filter);
        }
    }
}
