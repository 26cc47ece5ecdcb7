/*
 * Supplies the two helper objects that AbstractExtendedSeriesViewModel needs for a series of
 * date-keyed double values built from aggregated market data, so that subclasses only pass
 * services and settings. The protected constructor creates a SimpleTickerDataProviderInfo and an
 * AggregatedSeriesInfoProvider bound to the same settings object. It then chains to the private
 * constructor, which forwards everything to the base unchanged.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Time;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    /// <summary>
    /// The provider-settings constraint requires ticker, aggregation and market-state filtering
    /// together, so only provider settings that carry all of them fit this class.
    /// </summary>
    public abstract class CommonExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings> : AbstractExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings> 
        where TDataPoint : IXyDataPoint<System.DateTime, double> 
        where TSeriesSettings : class, IAggregatedMarketDataSeriesSettings 
        where TDataProviderSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings, IMktStateFilteredDataProviderSettings, IDataProviderSettings
    {
        /// <summary>
        /// The series info is built from the same settings instance that goes to the base, so both
        /// read one object; defaultYDecimalPlaces is passed through untouched.
        /// </summary>
        protected CommonExtendedSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, TSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, int defaultYDecimalPlaces, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : this(uiContextChecker, backgroundContextChecker, settings, context, dataManager, new SimpleTickerDataProviderInfo<System.DateTime, TDataPoint, TDataProviderSettings>(), new AggregatedSeriesInfoProvider(settings), defaultYDecimalPlaces, marketScheduleCacheManager, timeService, symbolsService)
        {
        }

        /// <summary>
        /// Being private, this constructor can only receive its helpers from the constructor above,
        /// never from a subclass.
        /// </summary>
        private CommonExtendedSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, TSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, SimpleTickerDataProviderInfo<System.DateTime, TDataPoint, TDataProviderSettings> dataProviderInfo, AggregatedSeriesInfoProvider seriesInfo, int defaultYDecimalPlaces, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, dataProviderInfo, seriesInfo, defaultYDecimalPlaces, marketScheduleCacheManager, timeService, symbolsService)
        {
        }
    }
}
