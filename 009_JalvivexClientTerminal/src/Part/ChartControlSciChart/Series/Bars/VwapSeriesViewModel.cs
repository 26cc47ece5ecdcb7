/*
 * Defines an abstract series view model over OHLCV data points, and builds the data-provider
 * description that feeds it. Create gets a concrete instance from ContextCheckingProxyCreator,
 * typed against the UI-side and background-side series interfaces. GetDataProviderParameters pairs
 * the MktStateFilteringOhlcvDataProvider type with provider settings made from the ticker,
 * interval and filter phases in VwapParentSeriesSettings.
 */
using System;
using System.Linq;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.MktStateFilteringOhlcv;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.Time;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars
{
	public abstract class VwapSeriesViewModel : CommonExtendedSeriesViewModel<OhlcvDataPoint, VwapParentSeriesSettings, MktStateFilteringOhlcvProviderSettings>
	{
        protected VwapSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, 
            VwapParentSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, 
            IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, 2, marketScheduleCacheManager, timeService, symbolsService)
        {
        }

        /// <summary>
        /// The class is abstract, so it cannot be constructed directly; the instance comes from
        /// ContextCheckingProxyCreator. Create passes only the six trailing constructor arguments,
        /// and the two context-checking interceptors are not among them.
        /// </summary>
        public static VwapSeriesViewModel Create(
			VwapParentSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, 
            IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
		{
			return ContextCheckingProxyCreator.Instance.Create<VwapSeriesViewModel, IAbstractSeriesViewModelUI<DateTime, OhlcvDataPoint>, IAbstractSeriesViewModelBg<DateTime, OhlcvDataPoint>>(
                settings, context, dataManager, marketScheduleCacheManager, timeService, symbolsService);
        }

		private static MktStateFilteringOhlcvProviderSettings GetDataProviderSettings(VwapParentSeriesSettings settings)
		{
			// ToArray copies FilterPhases into a new array, so later changes to the settings
			// collection do not reach provider settings that were already built.
			return new MktStateFilteringOhlcvProviderSettings(settings.Ticker, settings.Interval, settings.FilterPhases.ToArray());
		}

		public static IDataProviderParameters GetDataProviderParameters(VwapParentSeriesSettings settings)
		{
            return new DataProviderParameters(typeof(MktStateFilteringOhlcvDataProvider), GetDataProviderSettings(settings));
		}
	}
}
