/*
 * Adds two things to an aggregated chart series view model: an axis marker that shows the latest Y
 * value, and a block of market-state annotations. The marker's Y, foreground and hidden state are
 * bound to this view model. UpdateLastY records a changed value and sets a flag. A tick handler
 * then asks the marker's dispatcher to call UpdateTarget on the Y binding, at most once per tick.
 * The market-state block is kept in step with the series' ticker, time range and filtered phases
 * through change handlers. Its updates are deferred while data is requested and, for intraday
 * intervals, released when a snapshot or first point arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Data;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.MarketStateMarkers;
using SciChart.Charting;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using Key = System.Windows.Input.Key;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series
{
    public abstract class AbstractExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>
        : AbstractAggregatedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>,
          IExtendedSeriesViewModel
        where TDataPoint : IXyDataPoint<DateTime, double>
        where TSeriesSettings : class, ISeriesSettings
        where TDataProviderSettings : IDataProviderSettings
    {
        /// <summary>
        /// These names are resolved once per closed generic type in the static constructor, and
        /// then serve as binding paths and change-notification names.
        /// </summary>
        private static readonly string lastYPropertyName;
        private static readonly string isLastValueMarkerHiddenPropertyName;
        private static readonly string lastValueForegroundPropertyName;

        private readonly SciChart.Charting.Visuals.Annotations.AnnotationBase lastValueMarker;
        private readonly MarketStateAnnotationBlock marketStates;
        /// <summary>
        /// Kept so the tick handler can call UpdateTarget on the marker's Y binding directly.
        /// </summary>
        private readonly BindingExpressionBase lastYBinding;
        private double lastY;
        /// <summary>
        /// Set when lastY has changed since the last scheduled refresh of the marker, and cleared
        /// by the tick handler when it schedules one.
        /// </summary>
        private bool lastYUpdated;
        /// <summary>
        /// Set once UpdateTarget throws and never reset, so the tick handler stops scheduling
        /// refreshes for the rest of this instance's life.
        /// </summary>
        private bool lastYBindingIsDetached;
        /// <summary>
        /// True when an intraday snapshot came back empty, so that the first inserted point
        /// releases the deferred market-state updates.
        /// </summary>
        private bool loadScheduleOnFirstPoint;

        static AbstractExtendedSeriesViewModel()
        {
            lastYPropertyName = Property.NameOf(
                () => ((AbstractExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>)null).LastY);
            isLastValueMarkerHiddenPropertyName = Property.NameOf(
                () => ((AbstractExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>)null).IsLastValueMarkerHidden);
            lastValueForegroundPropertyName = Property.NameOf(
                () => ((AbstractExtendedSeriesViewModel<TDataPoint, TSeriesSettings, TDataProviderSettings>)null).LastValueMarkerForeground);
        }

        protected AbstractExtendedSeriesViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            TSeriesSettings settings,
            PanelLayerContext context,
            IHistoryDataManager dataManager,
            ITickerDataProviderInfo<DateTime, TDataPoint, TDataProviderSettings> dataProviderInfo,
            IAggregatedSeriesInfoProvider seriesInfo,
            int defaultYDecimalPlaces,
            IMarketScheduleCacheManager marketScheduleCacheManager,
            Common.Time.ITimeService timeService,
            ISymbolsService symbolsService)
            : base(uiContextChecker, backgroundContextChecker, settings, context,
                   dataManager, dataProviderInfo, seriesInfo, defaultYDecimalPlaces, timeService, symbolsService)
        {
            lastValueMarker = new AxisMarkerAnnotation
                                  {
                                      IsTabStop = false,
                                  };
            // The returned expression is stored in lastYBinding for the explicit UpdateTarget
            // calls made on ticks.
            lastYBinding = lastValueMarker.SetBinding(
                AnnotationBase.Y1Property,
                new Binding(lastYPropertyName)
                    {
                        Source = this,
                        UpdateSourceTrigger = UpdateSourceTrigger.Explicit
                    });
            lastValueMarker.SetBinding(
                Control.ForegroundProperty,
                new Binding(lastValueForegroundPropertyName)
                    {
                        Source = this,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
            lastValueMarker.SetBinding(
                AnnotationBase.IsHiddenProperty,
                new Binding(isLastValueMarkerHiddenPropertyName)
                    {
                        Source = this,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });

            marketStates = MarketStateAnnotationBlock.Create(marketScheduleCacheManager, context.Dispatcher);

            // This subscription is removed in Dispose.
            SixtyFpsService.Tick += UpdateLastYIfRequired;

            // Copies the current ticker, range and phase filter into the block before subscribing
            // to later changes below.
            marketStates.SetTicker(SeriesInfo.Ticker);
            marketStates.SetTime(SeriesInfo.DataFrom, SeriesInfo.DataTo);
            marketStates.SetFilteredPhases(SeriesInfo.FilterPhases);

            SeriesInfo.PropertyChanged += OnSeriesInfoPropertyChanged;
            Settings.PropertyChanged += OnSettingsPropertyChanged;
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are compared as literal strings, so renaming LineColor on the
            // settings would stop foreground refreshes without any error.
            if (e.PropertyName == "LineColor")
            {
                UpdateLastValueMarkerForeground();
            }
        }

        private void OnSeriesInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both range bounds are passed together whichever one changed; properties not listed
            // here are ignored.
            if (e.PropertyName == "Ticker")
            {
                marketStates.SetTicker(SeriesInfo.Ticker);
            }
            else if (e.PropertyName == "DataFrom" || e.PropertyName == "DataTo")
            {
                marketStates.SetTime(SeriesInfo.DataFrom, SeriesInfo.DataTo);
            }
            else if (e.PropertyName == "IsVisible")
            {
                // Re-raises IsLastValueMarkerHidden so the bound IsHidden property re-reads its
                // getter.
                UpdateLastValueMarkerVisibility();
            }
        }

        protected void UpdateLastValueMarkerForeground()
        {
            RaisePropertyChanged(() => LastValueMarkerForeground);
        }

        private void UpdateLastValueMarkerVisibility()
        {
            RaisePropertyChanged(() => IsLastValueMarkerHidden);
        }

        /// <summary>
        /// Handles replacement of the whole phase collection, while
        /// OnFilteredPhasesCollectionChanged handles edits to its contents.
        /// </summary>
        protected override void SetFilteredPhasesCollection(ObservableCollection<TradeScheduleEventType> newCollection)
        {
            base.SetFilteredPhasesCollection(newCollection);

            marketStates.SetFilteredPhases(newCollection);
        }

        protected override void OnFilteredPhasesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnFilteredPhasesCollectionChanged(sender, e);

            marketStates.SetFilteredPhases(SeriesInfo.FilterPhases);
        }

        protected override void RequestDataProviderUpdate()
        {
            // Deferral starts before the base request runs, and is released only in
            // FillInDataSnapshot or GotNewPoint, both limited to intraday intervals.
            marketStates.DeferUpdates = true;

            base.RequestDataProviderUpdate();
        }

        protected override void OnSnapshotRequested()
        {
            base.OnSnapshotRequested();

            marketStates.DeferUpdates = true;
        }

        public override void OnBeforeClearDataSeries()
        {
            // Annotations are cleared before the base clears the series data.
            marketStates.DoClear();

            base.OnBeforeClearDataSeries();
        }

        /// <summary>
        /// Min1 through Hour count as intraday and Day, Week and Month do not; any other value
        /// throws, so a new interval must be added here.
        /// </summary>
        private static bool LessThanADay(ChartIntervals interval)
        {
            switch (interval)
            {
                case ChartIntervals.Min1:
                case ChartIntervals.Min5:
                case ChartIntervals.Min15:
                case ChartIntervals.Min30:
                case ChartIntervals.Hour:
                    return true;
                case ChartIntervals.Day:
                case ChartIntervals.Week:
                case ChartIntervals.Month:
                    return false;
                default:
                    throw new InvalidOperationException("Unknown interval value " + interval);
            }
        }

        protected override TDataPoint FillInDataSnapshot(IEnumerable<TDataPoint> initialData)
        {
            // The base returns the last point of the filled data, and its Y becomes the marker
            // value.
            var last = base.FillInDataSnapshot(initialData);

            UpdateLastY(last);

            if (LessThanADay(SeriesInfo.Interval))
            {
                // For example, an intraday snapshot with 0 points leaves updates deferred until
                // the first insert, while one with 120 points releases them at once.
                loadScheduleOnFirstPoint = PointCount <= 0;
                if (!loadScheduleOnFirstPoint)
                {
                    marketStates.DeferUpdates = false;
                }
            }

            return last;
        }

        #region Properties.

        public IAnnotation LastValueMarker
        {
            get
            {
                return lastValueMarker;
            }
        }

        public MarketStateAnnotationBlock MarketStates
        {
            get
            {
                return marketStates;
            }
        }

        /// <summary>
        /// Derived series can return extra annotation blocks; the default is none.
        /// </summary>
        public virtual IEnumerable<AnnotationBlock> AdditionalAnnotations
        {
            get
            {
                return Enumerable.Empty<AnnotationBlock>();
            }
        }

        public double LastY
        {
            get
            {
                return lastY;
            }
        }

        /// <summary>
        /// Derived series can pick another color; LastValueMarkerForeground turns it into a brush
        /// through BrushManager.
        /// </summary>
        protected virtual Color LastValueMarkerForegroundColor
        {
            get
            {
                return Settings.LineColor;
            }
        }
        public virtual Brush LastValueMarkerForeground
        {
            get
            {
                return BrushManager.GetSolidColorBrush(LastValueMarkerForegroundColor);
            }
        }

        public virtual bool IsLastValueMarkerHidden
        {
            get
            {
                return !Settings.IsVisible;
            }
        }

        #endregion

        protected virtual void UpdateLastY(TDataPoint dataPoint)
        {
            // This is an exact double comparison: an equal value neither notifies nor sets the
            // flag, while a NaN Y never equals itself and so notifies on every call.
            if (lastY != dataPoint.Y)
            {
                lastY = dataPoint.Y;
                RaisePropertyChanged(lastYPropertyName);
                lastYUpdated = true;
            }
        }

        private void UpdateLastYIfRequired(object sender, EventArgs args)
        {
            // Nothing is scheduled when the value is unchanged or the binding has already failed.
            if (!lastYUpdated || lastYBindingIsDetached)
            {
                return;
            }

            // The flag is cleared before dispatching, so a change made before the queued call runs
            // sets it again and leads to another dispatch on a later tick.
            lastYUpdated = false;

            // BeginInvoke queues the refresh asynchronously on the marker's own thread.
            lastValueMarker.Dispatcher.BeginInvoke(new Action(UpdateLastYBinding));
        }

        private void UpdateLastYBinding()
        {
            try
            {
                // lastYBinding expression can throw InvalidOperationException once the annotation
                // is detached. Safe to ignore, because while detached there is no need to update
                // the annotation; further updates are skipped.
                lastYBinding.UpdateTarget();
            }
            catch (InvalidOperationException)
            {
                // From here on the marker's Y gets no more explicit refreshes.
                lastYBindingIsDetached = true;
            }
        }

        protected override void InsertPoint(int index, TDataPoint dataPoint, bool notify = true)
        {
            base.InsertPoint(index, dataPoint, notify);

            GotNewPoint(index, dataPoint, notify);
        }

        protected override OrderedDataPoint<DateTime, TDataPoint> InsertPoints(int index, IList<TDataPoint> list, bool notify = true)
        {
            var inserted = base.InsertPoints(index, list, notify);

            // Only the last item of a batch is passed on. For example, inserting 3 items at index
            // 10 calls GotNewPoint(12, list[2]), which updates LastY only if 12 is the final
            // index.
            if (list.Count != 0)
            {
                GotNewPoint(index + list.Count - 1, list[list.Count - 1], notify);
            }

            return inserted;
        }

        private void GotNewPoint(int index, TDataPoint dataPoint, bool notify)
        {
            // Insertions before the end, or those made with notify false, leave LastY untouched.
            if (notify && index == PointCount - 1)
            {
                UpdateLastY(dataPoint);
            }

            // Runs once after an empty intraday snapshot, releasing the deferred market-state
            // updates.
            if (loadScheduleOnFirstPoint)
            {
                loadScheduleOnFirstPoint = false;
                marketStates.DeferUpdates = false;
            }
        }

        protected override void UpdatePoint(TDataPoint dataPoint)
        {
            // Unlike insertion, this has no index check, so any updated point's Y becomes LastY.
            base.UpdatePoint(dataPoint);

            UpdateLastY(dataPoint);
        }

        public override void Dispose()
        {
            // Handlers are detached first so no tick or change event reaches the instance while it
            // is being torn down.
            SixtyFpsService.Tick -= UpdateLastYIfRequired;

            SeriesInfo.PropertyChanged -= OnSeriesInfoPropertyChanged;
            Settings.PropertyChanged -= OnSettingsPropertyChanged;

            // Bindings are cleared directly on the marker's own thread, or queued to it from any
            // other thread.
            if (lastValueMarker.Dispatcher != null)
            {
                if (lastValueMarker.Dispatcher.CheckAccess())
                {
                    BindingOperations.ClearAllBindings(lastValueMarker);
                }
                else
                {
                    lastValueMarker.Dispatcher.BeginInvoke((Action)(() => { BindingOperations.ClearAllBindings(lastValueMarker); }));
                }
            }

            marketStates.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Toggling IsVisible off and on makes the series refresh; a series that is already hidden
        /// is left alone.
        /// </summary>
        protected static void InvalidateSeries(BaseRenderableSeries series)
        {
            if (!series.IsVisible)
            {
                return;
            }

            series.IsVisible = false;
            series.IsVisible = true;
        }
    }
}
