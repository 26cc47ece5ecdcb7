/*
 * Connects a chart order entry view to its view model. The constructor builds a
 * ChartOrderEntryModel from the trading mode identity and passes it, with every service it
 * received, to the view model's Init, so the view model is wired before any settings or link can
 * reach it. ApplySettings and SetLink forward unchanged to the view model, and HandleViewDestroyed
 * disposes the view.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    public class ChartOrderEntryPresenter : IDisposablePresenter
    {
        private readonly ChartOrderEntryModel model;
        private readonly IChartOrderEntryView view;

        public ChartOrderEntryPresenter(IChartOrderEntryView view, IDataService dataService,
            IExecutionQueryService executionQueryService, IExecutionServiceRouter executionServiceRouter,
            ICurrentUserService currentUserService,
            ITradeStateProvider tradeStateProvider,
            IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider,
            IDestinationsProvider destinationsProvider, ITradingModeIdentity tradingModeIdentity,
            ExecutionWarmUpService executionWarmUpService,
            SendOrderMetricsSender metricsSender)
        {
            this.view = view;
            model = ChartOrderEntryModel.Create(tradingModeIdentity);
            // Init must run before SetLink or SendOrder, since those read the model and services
            // it stores.
            view.ViewModel.Init(model, executionQueryService, executionServiceRouter, currentUserService,
                tradeStateProvider, dataService,
                segmentTraderStateProvider,
                destinationsProvider,
                executionWarmUpService,
                metricsSender);
        }

        public void ApplySettings(IChartOrderEntrySettingsFrontend settings)
        {
            view.ViewModel.ApplySettings(settings);
        }

        public void HandleViewDestroyed()
        {
            view.Dispose();
        }

        public void SetLink(LinkInfo newLinkInfo)
        {
            view.ViewModel.SetLink(newLinkInfo);
        }
    }
}
