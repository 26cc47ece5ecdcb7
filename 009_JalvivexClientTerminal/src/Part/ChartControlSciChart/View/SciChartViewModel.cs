using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models;
using Jalvivex.Common.Data.Generic.Points;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    /// <summary>
    /// The chart: one panel view model per panel of the chart settings, all sharing one X range and
    /// one coordinate manager. It mirrors the mouse mode, drawing type, toolbox and overview
    /// settings, zooms as the settings ask once data has loaded, and follows new bars as the scroll
    /// mode asks. Until the view has loaded, calls meant for the UI thread run inline.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class SciChartViewModel : AutoNotifyBaseClass, ISciChartViewModelUI, IDisposable
    {
        private readonly SwitchableDispatcherProvider uiDispatcher;
        private readonly ISciChartViewModelUI uiResolver;
        private readonly PointCoordinateManager<DateTime> coordinateManager = new PointCoordinateManager<DateTime>();
        private readonly ChartControlSettingsManager settingsManager;
        private readonly IDisposable zoomRequestSubscription;
        private IChartControlPresenter presenter;
        private IChartSettingsFrontend settings;
        private IRange sharedXVisibleRange;
        private double lotSize = 1;
        private int loadingSeries;

        protected SciChartViewModel(Dispatcher dispatcher)
        {
            uiDispatcher = new SwitchableDispatcherProvider(new WpfDispatcherProvider(dispatcher));
            uiResolver = DispatcherResolvingProxyCreator.Instance.Create<ISciChartViewModelUI>(this, uiDispatcher);
            settingsManager = ChartControlSettingsManager.Create(uiDispatcher);
            // Snapshots of the chart's series arrive one by one; the chart is zoomed once they stop.
            zoomRequestSubscription = Observable.FromEventPattern<EventHandler, EventArgs>(h => ZoomUpdateRequested += h, h => ZoomUpdateRequested -= h)
                .Throttle(TimeSpan.FromMilliseconds(200))
                .Subscribe(uiResolver.OnZoomUpdateRequest);
        }

        public static SciChartViewModel Create(Dispatcher dispatcher)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<SciChartViewModel>(dispatcher);
        }

        private event EventHandler ZoomUpdateRequested;

        public ObservableCollection<ChartPanelViewModel> Panels { get; } = new ObservableCollection<ChartPanelViewModel>();

        public IChartControlSettingsManager SettingsManager => settingsManager;

        public IChartControlPresenter Presenter
        {
            set
            {
                presenter = value;
                settingsManager.Presenter = value;
            }
        }

        public IChartSettingsFrontend Settings
        {
            set
            {
                if (settings != null)
                {
                    settings.PropertyChanged -= uiResolver.OnSettingsPropertyChanged;
                    settings.Panels.CollectionChanged -= uiResolver.PanelsOnCollectionChanged;
                }
                settings = value;
                settings.PropertyChanged += uiResolver.OnSettingsPropertyChanged;
                settings.Panels.CollectionChanged += uiResolver.PanelsOnCollectionChanged;
                foreach (var name in new[] { nameof(AnnotationType), nameof(ChartOverviewTogglerHeight), nameof(MouseInteractionMode), nameof(ShowToolbox) })
                    RaisePropertyChanged(name);
                uiResolver.RebuildPanelList(true);
                uiResolver.IsOverviewShownUpdated();
            }
        }

        public double LotSize
        {
            set
            {
                lotSize = value;
                foreach (var panel in Panels)
                    panel.LotSize = value;
            }
        }

        public ItemsControl PanelContainer { get; set; }

        public bool HasPanelContainer => PanelContainer != null;

        public virtual bool IsInitializing { get; set; }

        public virtual bool IsOverviewShown { get; set; }

        public virtual bool HasError { get; set; }

        public virtual bool ShowsChart { get; set; }

        public virtual ISciChartSurface OverviewPanel { get; set; }

        public virtual IDataSeries OverviewSeries { get; set; }

        public virtual Point? MousePoint { get; set; }

        public virtual ChartPanelViewModel PanelUnderMouse { get; set; }

        public virtual ObservableCollection<PanelSelectedValues> MouseTooltipData { get; set; } = new ObservableCollection<PanelSelectedValues>();

        /// <summary>
        /// The X range every panel shows.
        /// </summary>
        public IRange SharedXVisibleRange
        {
            get { return sharedXVisibleRange; }
            set { SetSharedXVisibleRangeInternal(value); }
        }

        // The values below live in the chart settings; their changes are announced from there.
        public Type AnnotationType
        {
            get { return settings?.AnnotationType; }
            set { settings.AnnotationType = value; }
        }

        public double ChartOverviewTogglerHeight
        {
            get { return settings?.ChartOverviewTogglerHeight ?? 0; }
            set { settings.ChartOverviewTogglerHeight = value; }
        }

        public ChartMouseInteractionMode MouseInteractionMode
        {
            get { return settings?.MouseInteractionMode ?? ChartMouseInteractionMode.Zoom; }
            set { settings.MouseInteractionMode = value; }
        }

        public bool ShowToolbox
        {
            get { return settings?.ShowToolbox ?? true; }
            set { settings.ShowToolbox = value; }
        }

        /// <summary>
        /// The view has loaded: from now on UI calls are dispatched.
        /// </summary>
        public void OnLoaded()
        {
            uiDispatcher.Enable();
        }

        public void OnOverviewLoaded(SciChartOverview overview)
        {
            UpdateOverviewPanel();
        }

        /// <summary>
        /// A panel's surface has loaded: the panel shows itself on it, and its X axis follows the
        /// shared range.
        /// </summary>
        public void OnChartLoaded(SciChartSurface surface)
        {
            var panel = surface.DataContext as ChartPanelViewModel ?? Panels.FirstOrDefault(p => p.Surface == null);
            if (panel == null)
                return;
            panel.Attach(surface);
            BindingOperations.SetBinding((AxisBase)surface.XAxes[0], AxisBase.VisibleRangeProperty,
                new Binding(nameof(SharedXVisibleRange)) { Source = this, Mode = BindingMode.TwoWay });
            UpdateOverviewPanel();
        }

        public void RebuildPanelList(bool settingsLoad = false)
        {
            for (int i = Panels.Count - 1; i >= 0; i--)
                RemovePanel(i);
            for (int i = 0; i < settings.Panels.Count; i++)
                InsertPanel(i, settings.Panels[i]);
        }

        public void InsertPanel(int panelPosition, PanelSettings panelSettings)
        {
            var panel = new ChartPanelViewModel(uiDispatcher, panelSettings, settings, presenter, coordinateManager);
            panel.Context.MouseInteractionMode = MouseInteractionMode;
            panel.LotSize = lotSize;
            panel.SeriesSnapshotLoaded += uiResolver.OnChartPanelViewModelSeriesSnapshotLoaded;
            panel.SeriesRemoved += uiResolver.OnChartPanelViewModelSeriesRemoved;
            panel.SeriesBecameMain += uiResolver.OnChartPanelViewModelSeriesBecameMain;
            panel.StartedLoading += uiResolver.OnChartPanelViewModelStartedLoading;
            panel.StoppedLoading += uiResolver.OnChartPanelViewModelStoppedLoading;
            panel.PointAdded += OnPanelPointAdded;
            Panels.Insert(panelPosition, panel);
            ShowsChart = true;
        }

        public void RemovePanel(int panelPosition)
        {
            var panel = Panels[panelPosition];
            panel.SeriesSnapshotLoaded -= uiResolver.OnChartPanelViewModelSeriesSnapshotLoaded;
            panel.SeriesRemoved -= uiResolver.OnChartPanelViewModelSeriesRemoved;
            panel.SeriesBecameMain -= uiResolver.OnChartPanelViewModelSeriesBecameMain;
            panel.StartedLoading -= uiResolver.OnChartPanelViewModelStartedLoading;
            panel.StoppedLoading -= uiResolver.OnChartPanelViewModelStoppedLoading;
            panel.PointAdded -= OnPanelPointAdded;
            Panels.RemoveAt(panelPosition);
            panel.Dispose();
            ShowsChart = Panels.Count > 0;
            UpdateOverviewPanel();
        }

        public void IsOverviewShownUpdated()
        {
            IsOverviewShown = settings.ShowOverview;
            UpdateOverviewPanel();
        }

        /// <summary>
        /// The overview shows the main series of the chart.
        /// </summary>
        public void UpdateOverviewPanel()
        {
            var panel = Panels.FirstOrDefault(p => p.MainSeries != null);
            OverviewPanel = panel?.Surface;
            OverviewSeries = panel?.MainSeries.ChartSeriesViewModel.DataSeries;
        }

        /// <summary>
        /// Shows the bars the zoom setting asks for: the latest ones with the gap after the last
        /// bar, the given dates, or all bars.
        /// </summary>
        public void AutoZoom()
        {
            int count;
            lock (coordinateManager.SyncRoot)
                count = coordinateManager.Count;
            if (settings == null || count == 0)
                return;
            var zoom = settings.Zoom;
            switch (zoom.IntervalType)
            {
                case ChartZoomIntervalType.BarsFromStart:
                    SharedXVisibleRange = new IndexRange(Math.Max(0, count - zoom.BarsInViewport), count - 1 + zoom.GapAfterLastBar);
                    break;
                case ChartZoomIntervalType.DateInterval:
                    SharedXVisibleRange = new IndexRange(IndexOfTime(zoom.ZoomFrom, count), IndexOfTime(zoom.ZoomTo, count));
                    break;
                default:
                    SharedXVisibleRange = new IndexRange(0, count - 1);
                    break;
            }
        }

        /// <summary>
        /// Index of the first bar at or after the time, or of the last bar.
        /// </summary>
        private int IndexOfTime(DateTime time, int count)
        {
            lock (coordinateManager.SyncRoot)
            {
                for (int i = 0; i < count && i < coordinateManager.Count; i++)
                    if (coordinateManager[i] >= time)
                        return i;
            }
            return count - 1;
        }

        public void OnChartPanelViewModelSeriesSnapshotLoaded(object sender, SeriesArgs e)
        {
            ZoomUpdateRequested?.Invoke(this, EventArgs.Empty);
            UpdateOverviewPanel();
        }

        public void OnChartPanelViewModelSeriesRemoved(ISeriesViewModel<DateTime> seriesViewModel)
        {
            UpdateOverviewPanel();
        }

        public void OnChartPanelViewModelSeriesBecameMain(ChartPanelViewModel sender, ISeriesViewModel seriesViewModel, int seriesIndex)
        {
            UpdateOverviewPanel();
        }

        public void OnZoomUpdateRequest(EventPattern<EventArgs> e)
        {
            AutoZoom();
        }

        public void PanelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < args.NewItems.Count; i++)
                        InsertPanel(args.NewStartingIndex + i, (PanelSettings)args.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = args.OldItems.Count - 1; i >= 0; i--)
                        RemovePanel(args.OldStartingIndex + i);
                    break;
                default:
                    RebuildPanelList();
                    break;
            }
        }

        public void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IChartSettings.ShowOverview):
                    IsOverviewShownUpdated();
                    break;
                case nameof(IChartSettings.Zoom):
                    AutoZoom();
                    break;
                case nameof(IChartSettings.MouseInteractionMode):
                    foreach (var panel in Panels)
                        panel.Context.MouseInteractionMode = MouseInteractionMode;
                    RaisePropertyChanged(e.PropertyName);
                    break;
                case nameof(IChartSettings.AnnotationType):
                case nameof(IChartSettings.ChartOverviewTogglerHeight):
                case nameof(IChartSettings.ShowToolbox):
                    RaisePropertyChanged(e.PropertyName);
                    break;
            }
        }

        public void OnChartPanelViewModelStartedLoading(object sender, EventArgs e)
        {
            IsInitializing = ++loadingSeries > 0;
        }

        public void OnChartPanelViewModelStoppedLoading(object sender, EventArgs e)
        {
            IsInitializing = --loadingSeries > 0;
        }

        public void SetSharedXVisibleRangeInternal(IRange newRange, bool notify = true)
        {
            if (Equals(sharedXVisibleRange, newRange))
                return;
            sharedXVisibleRange = newRange;
            if (notify)
                RaisePropertyChanged(nameof(SharedXVisibleRange));
        }

        public void MoveIndexRange(IndexRange indexRange, int indexDelta)
        {
            SharedXVisibleRange = new IndexRange(indexRange.Min + indexDelta, indexRange.Max + indexDelta);
        }

        public void MoveDateRange(DateRange dateRange, TimeSpan dateDelta)
        {
            SharedXVisibleRange = new DateRange(dateRange.Min + dateDelta, dateRange.Max + dateDelta);
        }

        /// <summary>
        /// A new last bar slides the range along while the previous last bar was in view, or widens
        /// it to take the bar in, as the scroll mode asks.
        /// </summary>
        private void OnPanelPointAdded(ChartPanelViewModel panel, ISeriesViewModel<DateTime> series, IDataPoint<DateTime> newPoint, int newIndex)
        {
            if (!(SharedXVisibleRange is IndexRange range) || series.PointCount - 1 != newIndex || settings == null)
                return;
            if (settings.ScrollMode == ChartAutoScrollType.Slide && range.Max >= newIndex - 1)
                uiResolver.MoveIndexRange(range, 1);
            else if (settings.ScrollMode == ChartAutoScrollType.Include && range.Max < newIndex)
                uiResolver.SetSharedXVisibleRangeInternal(new IndexRange(range.Min, newIndex));
        }

        public void Dispose()
        {
            zoomRequestSubscription.Dispose();
            if (settings != null)
            {
                settings.PropertyChanged -= uiResolver.OnSettingsPropertyChanged;
                settings.Panels.CollectionChanged -= uiResolver.PanelsOnCollectionChanged;
            }
            for (int i = Panels.Count - 1; i >= 0; i--)
                RemovePanel(i);
            settingsManager.Dispose();
            coordinateManager.Dispose();
        }
    }
}
