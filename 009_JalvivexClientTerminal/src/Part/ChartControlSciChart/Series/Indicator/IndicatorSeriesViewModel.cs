/*
 * Abstract view model for indicator series whose providers use IndicatorDataProviderSettings.
 * Instances come only from Create, because the class is abstract and its constructor is protected.
 * Create asks ContextCheckingProxyCreator for an instance of the class that exposes the UI and
 * background series interfaces over DateTime and SingleIndicatorDataPoint. All data handling is
 * inherited from the base indicator view model.
 */
using System;

using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public abstract class IndicatorSeriesViewModel : BaseIndicatorSeriesViewModel<IndicatorDataProviderSettings>
    {
        /// <summary>
        /// The two context-checking interceptors come first. The seven arguments that Create passes
        /// match the parameters that follow them.
        /// </summary>
        protected IndicatorSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker,
            IndicatorSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager,
            ISeriesProvider seriesProvider, ITimeService timeService, ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, marketScheduleCacheManager, seriesProvider, timeService, symbolsService)
        {
        }

        /// <summary>
        /// Returns the proxy built by the shared creator instance, typed as this class. Callers
        /// such as the indicator series provider use this instead of a constructor.
        /// </summary>
        public static IndicatorSeriesViewModel Create(IndicatorSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, 
            ISeriesProvider seriesProvider, ITimeService timeService, ISymbolsService symbolsService)
        {
            return ContextCheckingProxyCreator.Instance.Create<IndicatorSeriesViewModel, IAbstractSeriesViewModelUI<DateTime, SingleIndicatorDataPoint<DateTime>>, IAbstractSeriesViewModelBg<DateTime, SingleIndicatorDataPoint<DateTime>>>
                (settings, context, dataManager, marketScheduleCacheManager, seriesProvider, timeService, symbolsService);
        }
    }
}
