/*
 * Keeps a chart series' history subscription in step with the ticker, aggregation interval, date
 * range and trading-phase filter held by an aggregated series info provider. Changes to those
 * settings, edits to the phase collection, and ticker-list updates from the symbols service for
 * the series' market all lead to RequestDataProviderUpdate. The overrides
 * DataProviderIsConsistent, GetSnapshotBounds, ShouldSubscribeForUpdates and
 * SubscribeForDataInternal tell the base series model whether the current provider still fits and
 * what range to ask for. Local dates are converted to instrument time using the market resolved
 * from the ticker, and a series whose market is Unknown reports an error instead of requesting
 * data. Start hands the internal provider to dataProviderInfo, and Dispose unhooks the event
 * handlers and disposes the series info.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.History.Ohlcv;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientApi.Data;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    #pragma warning disable 1591
    #pragma warning disable CS1591
    public abstract class AbstractAggregatedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings> : AbstractSeriesViewModel<DateTime, TDataPoint, TSeriesSettings, TDataProviderSettings, SnapshotBoundsWithInstrumentInfo>, IManageablePointCollection<DateTime> where TDataPoint : IDataPoint<DateTime> where TSeriesSettings : class, ISeriesSettings where TDataProviderSettings : IDataProviderSettings
    {
        /// <summary>
        /// The comparer and the property names are static, so each closed generic type computes
        /// them once in the static constructor; the names are matched against
        /// PropertyChangedEventArgs.PropertyName.
        /// </summary>
        private static readonly MultiSetComparer<TradeScheduleEventType> setComparer;
        private static readonly string intervalPropertyName;
        private static readonly string tickerPropertyName;
        private static readonly string dataFromPropertyName;
        private static readonly string dataToPropertyName;
        private static readonly string filteredPhasesPropertyName;
        private static readonly string barTimeFramePropertyName;
        /// <summary>
        /// Holds the ticker, interval and phase filter that the current provider was set up with;
        /// DataProviderIsConsistent compares these with seriesInfo.
        /// </summary>
        private readonly ITickerDataProviderInfo<DateTime, TDataPoint, TDataProviderSettings> dataProviderInfo;
        private readonly IAggregatedSeriesInfoProvider seriesInfo;
        private readonly ITimeService timeService;
        private readonly ISymbolsService symbolsService;
        /// <summary>
        /// Derived from the ticker by UpdateSymbol; the value Unknown stops
        /// SubscribeForDataInternal and skips the bounds check in DataProviderIsConsistent.
        /// </summary>
        private MajorMarkets market;
        /// <summary>
        /// Null when GetAggregationInterval gives no fixed length, in which case Increment steps by
        /// calendar months.
        /// </summary>
        private TimeSpan? intervalLength;
        /// <summary>
        /// The collection currently hooked for CollectionChanged, replaced whenever seriesInfo
        /// supplies a new FilterPhases collection.
        /// </summary>
        private ObservableCollection<TradeScheduleEventType> filteredPhases;

        protected AbstractAggregatedSeriesViewModel(IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker, TSeriesSettings settings, PanelLayerContext context,
            IHistoryDataManager dataManager,
            ITickerDataProviderInfo<DateTime, TDataPoint, TDataProviderSettings> dataProviderInfo,
            IAggregatedSeriesInfoProvider seriesInfo, int defaultYDecimalPlaces, ITimeService timeService,
            ISymbolsService symbolsService)
            : base(
            uiContextChecker, backgroundContextChecker, settings, context, dataManager, 0, defaultYDecimalPlaces)
        {
            this.dataProviderInfo = dataProviderInfo;
            this.seriesInfo = seriesInfo;
            this.timeService = timeService;
            this.symbolsService = symbolsService;
            // The ticker handler can be attached before market is set because it returns early
            // until the series is started.
            symbolsService.TickersChanged += OnDataServiceTickersChanged;

            UpdateSymbol();
            intervalLength = OhlcvDataUtils.GetAggregationInterval(seriesInfo.Interval);
            seriesInfo.PropertyChanged += OnSeriesInfoPropertyChanged;
            // The private Impl is called rather than the virtual method, so no override runs
            // before a derived constructor. FilterPhases must be non-null here, since the new
            // collection is subscribed to without a check.
            SetFilteredPhasesCollectionImpl(seriesInfo.FilterPhases);
        }

        private void OnDataServiceTickersChanged(object sender, MarketTickersChangedEventArgs e)
        {
            // Only ticker lists for this series' market matter, and only once a snapshot has been
            // requested to compare against.
            if (!IsStarted || this.market != e.Market || LastSnapshotRequest == null)
            {
                return;
            }

            FinancialInstrument old = LastSnapshotRequest.Instrument;
            FinancialInstrument newTicker = symbolsService.FindTickerDescription(seriesInfo.Ticker);

            // A provider refresh is requested only when the instrument description for the ticker
            // differs from the one used in the last snapshot request.
            if (Equals(old, newTicker))
            {
                return;
            }

            RequestDataProviderUpdate();
        }

        public override void Start()
        {
            // base.Start runs first, then the internal provider is recorded in dataProviderInfo.
            base.Start();
            dataProviderInfo.SetDataProvider(InternalDataProvider);
        }

        protected override void OnDataProviderChanged(IHistoryDataProvider<DateTime, TDataPoint, TDataProviderSettings> oldDataProvider,
            IHistoryDataProvider<DateTime, TDataPoint, TDataProviderSettings> newDataProvider)
        {
            base.OnDataProviderChanged(oldDataProvider, newDataProvider);

            // dataProviderInfo is null until this constructor's body runs, so a provider change
            // reported before then is not recorded.
            if (dataProviderInfo == null)
            {
                return;
            }

            dataProviderInfo.SetDataProvider(newDataProvider);
        }

        protected ITickerDataProviderInfo<DateTime, TDataPoint, TDataProviderSettings> DataProviderInfo => dataProviderInfo;

        protected IAggregatedSeriesInfoProvider SeriesInfo => seriesInfo;

        private void UpdateSymbol()
        {
            this.market = SymbolUtils.GetMarket(seriesInfo.Ticker);
        }

        private void OnSeriesInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ticker and interval changes refresh the derived market or interval length before the
            // update is requested, so the consistency check sees current values. An interval
            // change also raises BarTimeFrame further down.
            if (e.PropertyName == tickerPropertyName || e.PropertyName == intervalPropertyName || e.PropertyName == dataFromPropertyName || e.PropertyName == dataToPropertyName)
            {
                if (e.PropertyName == tickerPropertyName)
                {
                    UpdateSymbol();
                }
                else if (e.PropertyName == intervalPropertyName)
                {
                    intervalLength = OhlcvDataUtils.GetAggregationInterval(seriesInfo.Interval);
                }

                RequestDataProviderUpdate();
            }

            if (e.PropertyName == filteredPhasesPropertyName)
            {
                SetFilteredPhasesCollection(seriesInfo.FilterPhases);
                RequestDataProviderUpdate();
            }

            if (e.PropertyName == intervalPropertyName)
            {
                RaisePropertyChanged(barTimeFramePropertyName);
            }
        }

        /// <summary>
        /// Overridable hook for a replaced phase collection; the constructor bypasses it and calls
        /// the Impl directly.
        /// </summary>
        protected virtual void SetFilteredPhasesCollection(ObservableCollection<TradeScheduleEventType> newCollection)
        {
            SetFilteredPhasesCollectionImpl(newCollection);
        }

        private void SetFilteredPhasesCollectionImpl(ObservableCollection<TradeScheduleEventType> newCollection)
        {
            if (filteredPhases != null)
            {
                // The old collection is unhooked first so that its edits no longer trigger updates
                // once it has been replaced.
                filteredPhases.CollectionChanged -= OnFilteredPhasesCollectionChanged;
            }

            filteredPhases = newCollection;
            filteredPhases.CollectionChanged += OnFilteredPhasesCollectionChanged;
        }

        private bool FilterPhasesMatch()
        {
            return setComparer.Equals(dataProviderInfo.FilterPhases, seriesInfo.FilterPhases);
        }

        protected virtual void OnFilteredPhasesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RequestDataProviderUpdate();
        }

        protected override bool DataProviderIsConsistent(IHistoryDataProvider<DateTime, TDataPoint, TDataProviderSettings> dataProvider)
        {
            bool tickerAndIntervalMatch = dataProviderInfo.Ticker == seriesInfo.Ticker && dataProviderInfo.Interval == seriesInfo.Interval && FilterPhasesMatch();
            // If the settings differ, or the market is Unknown, the settings comparison alone
            // decides. An Unknown market with matching settings therefore counts as consistent
            // without checking bounds.
            if (!tickerAndIntervalMatch || this.market == MajorMarkets.Unknown)
            {
                return tickerAndIntervalMatch;
            }

            if (LastSnapshotRequest == null)
            {
                // Without a previous request there is nothing to compare the bounds with, so the
                // provider is treated as stale.
                return false;
            }

            SnapshotBoundsWithInstrumentInfo snapshot = GetSnapshotBounds();
            // Instrument and From must match. With no DataTo and a live subscription, To is
            // ignored, because the open end is the current time and moves on each call; otherwise
            // To must match exactly.
            return Equals(snapshot.Instrument, LastSnapshotRequest.Instrument) && LastSnapshotRequest.From == snapshot.From
                   && ((!seriesInfo.DataTo.HasValue && SubscribedForUpdates) || LastSnapshotRequest.To == snapshot.To);
        }

        protected override bool ShouldSubscribeForUpdates()
        {
            // Live updates are wanted only for an open-ended range.
            return !seriesInfo.DataTo.HasValue;
        }

        protected override void SubscribeForDataInternal()
        {
            // Without a known market the instrument time zone cannot be resolved, so no data is
            // requested and the result is marked as an error.
            if (this.market == MajorMarkets.Unknown)
            {
                SetResultType(DataResultType.Error);
                return;
            }

            base.SubscribeForDataInternal();
        }

        protected override SnapshotBoundsWithInstrumentInfo GetSnapshotBounds()
        {
            FinancialInstrument instrument = symbolsService.FindTickerDescription(seriesInfo.Ticker);
            FinancialInstrument marketInfo = instrument;
            // Both ends are converted from local time to instrument time. A missing DataTo means
            // the range runs up to the current local time.
            return new SnapshotBoundsWithInstrumentInfo(MarketTimeZones.ConvertLocalTimeToInstrumentTime(seriesInfo.DataFrom, instrument, this.market),
                MarketTimeZones.ConvertLocalTimeToInstrumentTime(seriesInfo.DataTo ?? timeService.GetTimeInLocalTimeZone(), instrument, this.market), marketInfo);
        }

        protected override DateTime Increment(DateTime x)
        {
            // With a fixed length, a one-hour interval turns 10:00 into 11:00. Without one,
            // AddMonths turns 31 January into the last day of February.
            return !this.intervalLength.HasValue ? x.AddMonths(1) : x + this.intervalLength.Value;
        }

        public int BarTimeFrame
        {
            get
            {
                // Monthly charts have no fixed bar length and report -1; every other interval
                // reports its length in seconds.
                if (seriesInfo.Interval == ChartIntervals.Month)
                {
                    return -1;
                }

                // The cast maps ChartIntervals to Interval by numeric value before taking the
                // length in seconds.
                return ((Interval)seriesInfo.Interval).GetSeconds();
            }
        }

        public override void Dispose()
        {
            symbolsService.TickersChanged -= OnDataServiceTickersChanged;
            seriesInfo.PropertyChanged -= OnSeriesInfoPropertyChanged;
            // The series info is disposed here together with the view model.
            seriesInfo.Dispose();
            base.Dispose();
        }

        static AbstractAggregatedSeriesViewModel()
        {
            setComparer = new MultiSetComparer<TradeScheduleEventType>();
            // Each lambda is passed as an expression to name an interface property; the strings it
            // yields are what OnSeriesInfoPropertyChanged compares with.
            intervalPropertyName = Property.NameOf<ChartIntervals>(() => default(IAggregatedSeriesInfoProvider).Interval);
            tickerPropertyName = Property.NameOf<string>(() => default(IAggregatedSeriesInfoProvider).Ticker);
            dataFromPropertyName = Property.NameOf<DateTime>(() => default(IAggregatedSeriesInfoProvider).DataFrom);
            dataToPropertyName = Property.NameOf<DateTime?>(() => default(IAggregatedSeriesInfoProvider).DataTo);
            filteredPhasesPropertyName = Property.NameOf<ObservableCollection<TradeScheduleEventType>>(() => default(IAggregatedSeriesInfoProvider).FilterPhases);
            barTimeFramePropertyName = Property.NameOf(() => default(AbstractAggregatedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>).BarTimeFrame);
        }
    }
}
#pragma warning restore 1591
#pragma warning restore CS1591
