/*
 * Base view model for indicator series drawn as X/Y lines over DateTime. It keeps the chart's data
 * provider matched to the indicator settings: changes to the indicator type, its parameters, the
 * parent series or lot display options all request a provider update. Provider parameters are
 * built from the indicator type plus the parent series' parameters taken from the series provider.
 * The base class checks an existing provider with DataProviderIsConsistent and gets a new one
 * through ChangeDataProvider. Points are read straight from the X/Y data series, and empty slots
 * get NaN as their Y value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Bars;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Time;
using Jalvivex.Common.Utils;
using SciChart.Charting.Model.DataSeries;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator
{
    public abstract class BaseIndicatorSeriesViewModel<TDataProviderSettings> :
        XySeriesViewModel<SingleIndicatorDataPoint<DateTime>, IndicatorSeriesSettings, TDataProviderSettings>
        where TDataProviderSettings : IDataProviderSettings, IDataProviderParameters
    {
        /// <summary>
        /// Member names computed once, then compared with the names in the series info provider's
        /// PropertyChanged events.
        /// </summary>
        private static readonly string showLotPricePropertyName =
            Property.NameOf(() => ((IBarsSeriesSettings)null).ShowLotPrice);
        private static readonly string showSizeInLotsPropertyName =
            Property.NameOf(() => ((IVolumesSeriesSettings)null).ShowSizeInLots);
        private static readonly string showFractionalLotsPropertyName =
            Property.NameOf(() => ((IVolumesSeriesSettings)null).ShowFractionalLots);

        private readonly ISeriesProvider seriesProvider;
        private readonly IndicatorSeriesInfoProvider seriesInfoProvider;

        /// <summary>
        /// Creates the series info provider from the settings, so that one instance both reaches
        /// the base class and is kept here for subscribing and unsubscribing.
        /// </summary>
        protected BaseIndicatorSeriesViewModel(IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker, IndicatorSeriesSettings settings,
            PanelLayerContext context, IHistoryDataManager dataManager,
            IMarketScheduleCacheManager marketScheduleCacheManager,
            ISeriesProvider seriesProvider, ITimeService timeService, ISymbolsService symbolsService)
            : this(uiContextChecker, backgroundContextChecker, settings, context, dataManager, marketScheduleCacheManager,
                   seriesProvider, new IndicatorSeriesInfoProvider(settings), timeService, symbolsService)
        {
        }

        private BaseIndicatorSeriesViewModel(IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker, IndicatorSeriesSettings settings,
            PanelLayerContext context, IHistoryDataManager dataManager,
            IMarketScheduleCacheManager marketScheduleCacheManager,
            ISeriesProvider seriesProvider, IndicatorSeriesInfoProvider seriesInfoProvider, ITimeService timeService,
            ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager,
                   new IndicatorDataProviderInfo<TDataProviderSettings>(), seriesInfoProvider, 2, marketScheduleCacheManager, timeService, symbolsService)
        {
            // These checks run after the base constructor, so settings has already gone to
            // IndicatorSeriesInfoProvider and to the base constructor by this point.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (seriesProvider == null)
            {
                throw new ArgumentNullException(nameof(seriesProvider));
            }

            this.seriesProvider = seriesProvider;
            this.seriesInfoProvider = seriesInfoProvider;

            // All four subscriptions end in RequestDataProviderUpdate; Dispose removes them.
            Settings.PropertyChanged += OnSettingsPropertyChanged;
            seriesInfoProvider.ChainChanged += OnSeriesInfoProviderChainChanged;
            seriesInfoProvider.IndicatorParametersChanged += OnSeriesInfoProviderIndicatorParametersChanged;
            seriesInfoProvider.PropertyChanged += OnSeriesInfoProviderPropertyChanged;
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three settings affect which provider or provider settings are used; other
            // setting changes are ignored here.
            if (e.PropertyName == Property.NameOf(() => Settings.IndicatorParameters) ||
                e.PropertyName == Property.NameOf(() => Settings.IndicatorType) ||
                e.PropertyName == Property.NameOf(() => Settings.ParentSettings))
            {
                RequestDataProviderUpdate();
            }
        }

        private void OnSeriesInfoProviderChainChanged(object sender, EventArgs e)
        {
            RequestDataProviderUpdate();
        }

        private void OnSeriesInfoProviderIndicatorParametersChanged(object sender, EventArgs e)
        {
            RequestDataProviderUpdate();
        }

        private void OnSeriesInfoProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == showLotPricePropertyName || e.PropertyName == showSizeInLotsPropertyName ||
                e.PropertyName == showFractionalLotsPropertyName)
            {
                RequestDataProviderUpdate();
            }
        }

        protected override bool DataProviderIsConsistent(IHistoryDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>, TDataProviderSettings> dataProvider)
        {
            // A provider stays in use only if the base check passes, its runtime type equals
            // IndicatorType exactly (a subclass fails), and its settings equal those built now
            // from the series provider for the current settings.
            return base.DataProviderIsConsistent(dataProvider) &&
                   dataProvider.GetType() == Settings.IndicatorType &&
                   dataProvider.Settings.Equals(seriesProvider.GetDataProviderParameters(Settings).Settings);
        }

        protected override IHistoryDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>, TDataProviderSettings> ChangeDataProvider(IHistoryDataManager dataManager)
        {
            return GetDataProvider(dataManager);
        }

        private IHistoryDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>, TDataProviderSettings> GetDataProvider(IHistoryDataManager dataManager)
        {
            // The cast yields null when the manager returns a provider with other point or
            // settings types, and that case throws just like a missing provider.
            var result = dataManager.GetProvider(GetDataProviderParameters()) as IHistoryDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>, TDataProviderSettings>;
            if (result == null)
            {
                throw new InvalidOperationException("Couldn't get appropriate data provider. Provider type = " +
                                                    Settings.IndicatorType);
            }

            return result;
        }

        private static IDataProviderSettings GetDataProviderSettings(IndicatorSeriesSettings settings,
            ISeriesProvider seriesProvider)
        {
            // The indicator-settings form is tested first, so a type implementing both interfaces
            // gets IndicatorDataProviderSettings, which carries the indicator parameters plus the
            // parent series' parameters. The parent-only form carries only the parent's
            // parameters. Any other type throws.
            if (typeof(IHistoryDataProvider<IndicatorDataProviderSettings>).IsAssignableFrom(settings.IndicatorType))
            {
                return new IndicatorDataProviderSettings(settings.IndicatorParameters,
                    seriesProvider.GetDataProviderParameters(settings.ParentSettings));
            }
            if (typeof(IHistoryDataProvider<ParentDataProviderSettings>).IsAssignableFrom(settings.IndicatorType))
            {
                return new ParentDataProviderSettings(seriesProvider.GetDataProviderParameters(settings.ParentSettings));
            }
            
            throw new InvalidOperationException("Invalid indicator type " + settings.IndicatorType.Name);
        }

        /// <summary>
        /// Static, so parameters can be built from settings and a series provider without a view
        /// model instance.
        /// </summary>
        public static IDataProviderParameters GetDataProviderParameters(IndicatorSeriesSettings settings, ISeriesProvider seriesProvider)
        {
            return new DataProviderParameters(settings.IndicatorType,
                GetDataProviderSettings(settings, seriesProvider));
        }

        private IDataProviderParameters GetDataProviderParameters()
        {
            return GetDataProviderParameters(Settings, seriesProvider);
        }

        /// <summary>
        /// Builds a new point on each call from the X and Y values at the same index of the data
        /// series.
        /// </summary>
        protected override SingleIndicatorDataPoint<DateTime> this[int pointIndex]
        {
            get
            {
                return new SingleIndicatorDataPoint<DateTime>(XyDataSeries.XValues[pointIndex],
                                              XyDataSeries.YValues[pointIndex]);
            }
        }

        protected override SingleIndicatorDataPoint<DateTime> CreateEmptyPoint(
            DateTime x)
        {
            // NaN marks a slot with an X position but no indicator value.
            return new SingleIndicatorDataPoint<DateTime>(x, double.NaN);
        }

        public override void Dispose()
        {
            // Every handler attached in the constructor is removed here.
            Settings.PropertyChanged -= OnSettingsPropertyChanged;
            seriesInfoProvider.ChainChanged -= OnSeriesInfoProviderChainChanged;
            seriesInfoProvider.IndicatorParametersChanged -= OnSeriesInfoProviderIndicatorParametersChanged;
            seriesInfoProvider.PropertyChanged -= OnSeriesInfoProviderPropertyChanged;
            base.Dispose();
        }
    }
}
