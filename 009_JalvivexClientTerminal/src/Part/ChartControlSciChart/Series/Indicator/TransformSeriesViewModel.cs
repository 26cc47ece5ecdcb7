/*
 * Indicator series whose provider is configured only by its parent series' parameters, with no
 * indicator parameters of its own. Its indicator type must therefore implement
 * IHistoryDataProvider of ParentDataProviderSettings, or building the provider settings throws.
 * Instances come from the static Create method, which builds them through the context-checking
 * proxy creator, typed by the UI and background series view model interfaces.
 */
using System;
using System.Reactive.Linq;

using SciChart.Charting.Model.DataSeries;

using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;

using Jalvivex.ClientApi.Data;

using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System.Linq.Expressions;

using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;

using Jalvivex.Common.Time;

using Jalvivex.Common.Data.Generic;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public abstract class TransformSeriesViewModel :
        BaseIndicatorSeriesViewModel<ParentDataProviderSettings>
    {
        protected TransformSeriesViewModel(IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker, IndicatorSeriesSettings settings,
            PanelLayerContext context, IHistoryDataManager dataManager,
            IMarketScheduleCacheManager marketScheduleCacheManager,
            ISeriesProvider seriesProvider, ITimeService timeService, ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, marketScheduleCacheManager, seriesProvider, timeService, symbolsService)
        {

        }

        /// <summary>
        /// The class is abstract, so instances come from the proxy creator instead of new. The two
        /// context checkers the constructor takes are not among the arguments passed here.
        /// </summary>
        public static TransformSeriesViewModel Create(IndicatorSeriesSettings settings,
            PanelLayerContext context, IHistoryDataManager dataManager,
            IMarketScheduleCacheManager marketScheduleCacheManager,
            ISeriesProvider seriesProvider, ITimeService timeService, ISymbolsService symbolsService)
        {
            var result = ContextCheckingProxyCreator.Instance.Create<TransformSeriesViewModel,
                    IAbstractSeriesViewModelUI<DateTime, SingleIndicatorDataPoint<DateTime>>,
            IAbstractSeriesViewModelBg<DateTime, SingleIndicatorDataPoint<DateTime>>>(settings, context,
                dataManager, marketScheduleCacheManager, seriesProvider, timeService, symbolsService);

            return result;
        }
    }
}
