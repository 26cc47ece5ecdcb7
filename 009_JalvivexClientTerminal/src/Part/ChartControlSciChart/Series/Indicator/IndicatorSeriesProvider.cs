/*
 * Builds chart series view models for indicator series settings. The indicator's provider type
 * decides which kind is built: an indicator view model for providers over
 * IndicatorDataProviderSettings, or a transform view model for providers over
 * ParentDataProviderSettings. The history, schedule, series, time and symbol services come in
 * through the constructor and are passed unchanged to whichever view model is created.
 * GetDataProviderParameters uses the same stored series provider to resolve provider parameters
 * for a given settings object.
 */
using System;

using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public class IndicatorSeriesProvider : AbstractSeriesProvider
    {
        private readonly IHistoryDataManager dataManager;
        private readonly IMarketScheduleCacheManager marketScheduleCacheManager;
        private readonly ISeriesProvider seriesProvider;
        private readonly ITimeService timeService;
        private readonly ISymbolsService symbolsService;

        public IndicatorSeriesProvider(ISeriesProviderAggregator aggregator, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ISeriesProvider seriesProvider,
            ITimeService timeService, ISymbolsService symbolsService) : base(aggregator)
        {
            this.dataManager = dataManager;
            this.marketScheduleCacheManager = marketScheduleCacheManager;
            this.seriesProvider = seriesProvider;
            this.timeService = timeService;
            this.symbolsService = symbolsService;
        }

        /// <summary>
        /// Uses an is-test, so subclasses of IndicatorSeriesSettings are also accepted.
        /// </summary>
        public override bool SupportsSettings(ISeriesSettings seriesSettings)
        {
            return seriesSettings is IndicatorSeriesSettings;
        }

        /// <summary>
        /// The context is checked before the settings are asserted. The two provider-type tests run
        /// in order, so a type assignable to both settings kinds gets an indicator view model. A
        /// type matching neither throws, with the type's name in the message.
        /// </summary>
        public override ISeriesViewModel GetSeries(ISeriesSettings seriesSettings, PanelLayerContext context, ISeriesProvider parent)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            var indicatorSettings = AssertSettings<IndicatorSeriesSettings>(seriesSettings);
            if (typeof(IHistoryDataProvider<IndicatorDataProviderSettings>).IsAssignableFrom(indicatorSettings.IndicatorType))
            {
                return (IndicatorSeriesViewModel.Create(indicatorSettings, context, dataManager, marketScheduleCacheManager, seriesProvider, timeService, symbolsService));
            }
            if(typeof(IHistoryDataProvider<ParentDataProviderSettings>).IsAssignableFrom(indicatorSettings.IndicatorType))
            {
                return TransformSeriesViewModel.Create(indicatorSettings, context, dataManager, marketScheduleCacheManager, seriesProvider, timeService, symbolsService);
            }
            throw new InvalidOperationException("Invalid indicator type " + indicatorSettings.IndicatorType.Name);
        }

        /// <summary>
        /// Delegates to the static helper on the indicator base view model, closed over
        /// IndicatorDataProviderSettings, and passes the series provider this instance was built
        /// with.
        /// </summary>
        public override IDataProviderParameters GetDataProviderParameters(ISeriesSettings seriesSettings)
        {
            return BaseIndicatorSeriesViewModel<IndicatorDataProviderSettings>.GetDataProviderParameters(AssertSettings<IndicatorSeriesSettings>(seriesSettings), seriesProvider);
        }
    }
}
