/*
 * Connects an executions view to its view model. The constructor gives the view model every
 * service it needs. Later calls pass settings and filter text on to it, and dispose the view when
 * it is destroyed. The view must therefore already expose its ViewModel when the presenter is
 * constructed.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public class ExecutionsControlPresenter : IDisposablePresenter
    {
        private readonly IExecutionControlView view;

        public ExecutionsControlPresenter(
            IExecutionControlView view,
            ILevel1PushProvider level1Provider,
            IExecutionQueryService executionQueryService,
            IResetExecutionService resetExecutionService,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            ICurrentUserService currentUserService,
            INativeAccountIdProvider nativeAccountIdProvider)
        {
            this.view = view;
            // Init stores the services and starts loading existing executions, so the view model
            // has no data source before this call.
            view.ViewModel.Init(
                level1Provider,
                executionQueryService,
                resetExecutionService,
            traderParametersProvider,
                currentUserService,
                nativeAccountIdProvider);
        }

        public void HandleViewDestroyed()
        {
            // The presenter holds nothing of its own, so disposing the view is its whole teardown.
            view.Dispose();
        }

        public void ApplySettings(IExecutionsControlSettingsFrontend newSettings)
        {
            view.ViewModel.ApplySettings(newSettings);
        }

        public void SetFilter(string filter)
        {
            view.ViewModel.SetFilter(filter);
        }
    }
}
