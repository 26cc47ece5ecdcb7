/*
 * Connects the Info Panel view to its services and settings: the constructor hands every injected
 * service to the view's view model through Init, and the remaining methods forward link changes,
 * settings and teardown to the view.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    public class InfoPanelControlWpfPresenter : IInfoPanelControlPresenter, IDisposablePresenter
    {
        private readonly InfoPanelControlWpfView view;

        public InfoPanelControlWpfPresenter(InfoPanelControlWpfView view,
                                            ILevel1PushProvider level1Provider,
                                            ILinkableExecutionQueryService executionQueryService,
                                            IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider,
                                            IResetExecutionService resetExecutionService,
                                            ITradingModeIdentity tradingModeIdentity,
                                            ICurrentUserService currentUserService)
        {
            this.view = view;
            // Init takes the reset service last, unlike the constructor's order; the view model is
            // created by the view itself, so it already exists here.
            view.ViewModel.Init(level1Provider, executionQueryService, segmentTraderStateProvider, tradingModeIdentity, currentUserService, resetExecutionService);
        }

        public void HandleViewDestroyed()
        {
            // Disposing the view disposes its view model, which is the only teardown this
            // presenter performs.
            view.Dispose();
        }

        public void SetLink(LinkInfo newLinkInfo)
        {
            // The new link is passed on unchanged; the presenter keeps no link state of its own.
            view.ViewModel.SetLink(newLinkInfo);
        }

        /// <summary>
        /// Settings are passed to the view model through its ISettingsAware interface.
        /// </summary>
        public void ApplySettings(IInfoPanelControlSettingsFrontend settings)
        {
            view.ViewModel.ApplySettings(settings);
        }
    }
}
