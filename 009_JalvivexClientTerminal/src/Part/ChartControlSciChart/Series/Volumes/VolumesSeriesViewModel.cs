/*
 * Shows volume data as a column series. Data comes from a VolumeDataProvider fetched through the
 * history data manager, using settings built from the series settings. Each point's bar type,
 * which the XY data series cannot hold, is kept in volumesList at the same index as its point. The
 * insert, update and remove overrides keep that list aligned under volumesLock, and
 * SetUpSciChartRenderer hands the same list to a FastColumnRenderableSeriesEx. A settings listener
 * replaces the data provider when a lot flag changes and restyles the renderer when
 * IsColorUnifiedWithBars changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.Volumes;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy;
using Jalvivex.Common.Time;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Volumes
{
    public abstract class VolumesSeriesViewModel : XySeriesViewModel<VolumeDataPoint, VolumesSeriesSettings, VolumeProviderSettings>
    {
        /// <summary>
        /// Fixes the default Y decimal places at 0 and builds the provider info and series info
        /// helpers itself, as CommonExtendedSeriesViewModel does.
        /// </summary>
        protected VolumesSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, VolumesSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : this(uiContextChecker, backgroundContextChecker, settings, context, dataManager, new SimpleTickerDataProviderInfo<System.DateTime, VolumeDataPoint, VolumeProviderSettings>(), new AggregatedSeriesInfoProvider(settings), 0, marketScheduleCacheManager, timeService, symbolsService)
        {
            if (settings == null) throw new System.ArgumentNullException("settings");
        }

        private VolumesSeriesViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, VolumesSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, SimpleTickerDataProviderInfo<System.DateTime, VolumeDataPoint, VolumeProviderSettings> dataProviderInfo, AggregatedSeriesInfoProvider seriesInfo, int defaultYDecimalPlaces, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context, dataManager, dataProviderInfo, seriesInfo, defaultYDecimalPlaces, marketScheduleCacheManager, timeService, symbolsService)
        {
            settings.PropertyChanged += OnSettingsPropertyChanged;
        }

        public static VolumesSeriesViewModel Create(VolumesSeriesSettings settings, PanelLayerContext context, IHistoryDataManager dataManager, IMarketScheduleCacheManager marketScheduleCacheManager, ITimeService timeService, ISymbolsService symbolsService)
        {
            // The call lists only settings, context and services, leaving out the two
            // context-checker constructor arguments. The type arguments name
            // IAbstractSeriesViewModelUI and IAbstractSeriesViewModelBg for the proxy.
            return ContextCheckingProxyCreator.Instance.Create<VolumesSeriesViewModel, IAbstractSeriesViewModelUI<System.DateTime, VolumeDataPoint>, IAbstractSeriesViewModelBg<System.DateTime, VolumeDataPoint>>(settings, context, dataManager, marketScheduleCacheManager, timeService, symbolsService);
        }

        protected override IHistoryDataProvider<System.DateTime, VolumeDataPoint, VolumeProviderSettings> ChangeDataProvider(IHistoryDataManager dataManager)
        {
            // Each provider change asks the manager afresh with settings built from the current
            // Settings, so lot flags set since the last fetch take effect.
            return GetDataProvider(dataManager);
        }

        private VolumeDataProvider GetDataProvider(IHistoryDataManager dataManager)
        {
            return dataManager.GetProvider<VolumeDataProvider>(GetDataProviderSettings());
        }

        private static VolumeProviderSettings GetDataProviderSettings(VolumesSeriesSettings settings)
        {
            // FilterPhases is copied into a new array, so later changes to the settings'
            // collection do not reach provider settings that were already built.
            return new VolumeProviderSettings(settings.Ticker, settings.Interval, settings.ShowSizeInLots, settings.ShowFractionalLots, settings.FilterPhases.ToArray());
        }

        /// <summary>
        /// Gives the provider type and its settings without needing a view model;
        /// VolumesSeriesProvider uses it to answer GetDataProviderParameters.
        /// </summary>
        public static IDataProviderParameters GetDataProviderParameters(VolumesSeriesSettings settings)
        {
            return new DataProviderParameters(typeof(VolumeDataProvider), GetDataProviderSettings(settings));
        }

        private VolumeProviderSettings GetDataProviderSettings()
        {
            return GetDataProviderSettings(Settings);
        }

        protected override bool DataProviderIsConsistent(IHistoryDataProvider<System.DateTime, VolumeDataPoint, VolumeProviderSettings> dataProvider)
        {
            // Beyond the base check, a provider whose lot flags differ from the current settings
            // counts as inconsistent, for example one built with ShowSizeInLots false after the
            // flag has turned true.
            return base.DataProviderIsConsistent(dataProvider) 
                && dataProvider.Settings.ShowSizeInLots == Settings.ShowSizeInLots
                && dataProvider.Settings.ShowFractionalLots == Settings.ShowFractionalLots;
        }

        public void OnMainSeriesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            System.Console.BackgroundColor = System.ConsoleColor.Black;
        }

        private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "IsColorUnifiedWithBars":
                    ChangeColumnRendererFillColor();
                    break;
                // Both lot flags are part of the provider settings, so the data provider must be
                // replaced; any other property name is ignored here.
                case "ShowSizeInLots":
                case "ShowFractionalLots":
                    RequestDataProviderUpdate();
                    break;
            }
        }

        protected override VolumeDataPoint this[int pointIndex]
        {
            // Rebuilds the point from the XY series and the parallel list at one index, for
            // example index 2 reads X[2], Y[2] and volumesList[2].BarType, so the list must match
            // the series point for point.
            get { return new VolumeDataPoint(XyDataSeries.XValues[pointIndex], XyDataSeries.YValues[pointIndex], volumesList[pointIndex].BarType); }
        }

        protected override void ChangeColumnRendererFillColor()
        {
            // Any other renderer type is left untouched.
            FastColumnRenderableSeriesEx renderSeries = ChartSeriesViewModel.RenderSeries as FastColumnRenderableSeriesEx;

            if (renderSeries != null)
            {
                renderSeries.IsColorUnifiedWithBars = Settings.IsColorUnifiedWithBars;
                renderSeries.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
                InvalidateSeries(renderSeries);
            }
        }

        protected override BaseRenderableSeries SetUpSciChartRenderer(BaseRenderableSeries renderableSeries)
        {
            renderableSeries = base.SetUpSciChartRenderer(renderableSeries);
            FastColumnRenderableSeriesEx renderSeries = renderableSeries as FastColumnRenderableSeriesEx;

            if (renderSeries != null)
            {
                renderSeries.IsColorUnifiedWithBars = Settings.IsColorUnifiedWithBars;
                renderSeries.Fill = BrushManager.GetSolidColorBrush(Settings.FillColor);
                // The renderer gets a reference to this same list, not a copy, so later inserts
                // and removals reach it without reassigning.
                renderSeries.VolumesList = volumesList;
            }
            
            return renderableSeries;
        }

        /// <summary>
        /// Holds one entry per chart point, in the XY series' order, carrying the bar type.
        /// </summary>
        private readonly List<VolumeDataPoint> volumesList = new List<VolumeDataPoint>();
        /// <summary>
        /// Guards every change to volumesList made by the point overrides.
        /// </summary>
        private readonly object volumesLock = new object();

        protected override void InsertPoint(int index, VolumeDataPoint dataPoint, bool notify = true)
        {
            // The bar type goes in before the base inserts, so volumesList already holds the entry
            // at that index once the series has the point.
            lock (volumesLock) volumesList.Insert(index, dataPoint);
            base.InsertPoint(index, dataPoint, notify);
        }

        protected override OrderedDataPoint<System.DateTime, VolumeDataPoint> InsertPoints(int index, IList<VolumeDataPoint> list, bool notify = true)
        {
            lock (volumesLock)
            {
                // A series emptied for a new snapshot still leaves the old bar types here, so they
                // are cleared first; into a series that holds points the batch goes in at its index.
                if (PointCount == 0) volumesList.Clear();
                // InsertRange at index shifts later entries, for example two points inserted at 3
                // move the old entry 3 to 5, matching the shift in the series.
                volumesList.InsertRange(index, list);
            }
            return base.InsertPoints(index, list, notify);
        }

        protected override void UpdatePoint(VolumeDataPoint dataPoint)
        {
            lock (volumesLock)
            {
                VolumeDataPoint findPoint = volumesList.Find(point => point.X == dataPoint.X);
                int i = volumesList.IndexOf(findPoint);

                // When the lookup finds no index, the method returns without calling the base
                // update, so the series is left unchanged as well.
                if (i < 0) return;

                volumesList[i] = dataPoint;
            }

            base.UpdatePoint(dataPoint);
        }

        protected override void RemovePoint(VolumeDataPoint dataPoint)
        {
            // The base removes through RemovePointAt, which drops the bar type as well.
            base.RemovePoint(dataPoint);
        }

        protected override void RemovePointAt(int pointIndex)
        {
            // The base reads the point, bar type included, before removing it, so the bar type
            // goes after.
            base.RemovePointAt(pointIndex);
            lock (volumesLock) volumesList.RemoveAt(pointIndex);
        }

        protected override VolumeDataPoint CreateEmptyPoint(System.DateTime x)
        {
            // NaN volume and a doji bar type mark a gap bar that is not drawn as a value.
            return new VolumeDataPoint(x, double.NaN, ClientApi.Data.NewHistory.Ohlcv.BarType.Doji);
        }

        public override void Dispose()
        {
            // Unsubscribes before the base disposes, so a settings change can no longer reach this
            // view model.
            Settings.PropertyChanged -= OnSettingsPropertyChanged;
            base.Dispose();
        }
    }
}
