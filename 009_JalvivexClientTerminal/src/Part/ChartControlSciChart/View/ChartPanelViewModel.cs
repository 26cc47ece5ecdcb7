/*
 * Builds, and keeps in step, what one chart panel shows. For each series settings entry it asks
 * the presenter for a series view model, registers it with the shared coordinate manager, wires
 * its events, and adds its chart model, renderer and annotation blocks at the same index. Changes
 * to the settings collection insert, remove or rebuild series to match. Renderers reach a surface
 * only after Attach. Day frames are rebuilt from the main series on snapshot loads and after
 * throttled removals, and are extended as points are added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf.Converters;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.CoordinateMgmt;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.LastValueMarkers;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Creation;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.YesterdayCloseAnnotation;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Models;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Data.Generic.Points;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View
{
    /// <summary>
    /// One chart panel: a series view model per series settings of the panel, kept in their order,
    /// and the panel's annotations (drawings, orders, positions, alerts, yesterday's close, day
    /// frames, last values, market phases and each series' own). The series of all panels share
    /// one coordinate manager, so bar i is the same time on every panel. UI work goes through
    /// the UI resolver; Dispose releases the series and the annotation blocks.
    /// </summary>
    public class ChartPanelViewModel : AutoNotifyBaseClass, IChartPanelViewModelUI, IDisposable
    {
        /// <summary>
        /// Z-indices handed to the annotation blocks, spaced so each block has its own band, from
        /// the last-value markers lowest to the order lines highest.
        /// </summary>
        private const int LastValueMarkersZIndex = 100;
        private const int UserAnnotationsZIndex = 1000;
        private const int YesterdayCloseZIndex = 3000;
        private const int AlertsZIndex = 4000;
        private const int PositionsZIndex = 5000;
        private const int OrdersZIndex = 6000;

        private readonly IChartControlPresenter presenter;
        private readonly IPointCoordinateManager<DateTime> coordinateManager;
        private readonly IChartPanelViewModelUI uiResolver;
        /// <summary>
        /// Collects the annotations of every added block into the single collection that Attach
        /// puts on the surface.
        /// </summary>
        private readonly AnnotationManager annotationManager = new AnnotationManager();
        /// <summary>
        /// Added to the manager directly rather than through AddBlock, so this block and the day
        /// frames are not in blocks and are not disposed one by one.
        /// </summary>
        private readonly SeriesAnnotationBlock lastValueMarkers = new SeriesAnnotationBlock(LastValueMarkersZIndex);
        private readonly DayFramesAnnotationBlock dayFrames = new DayFramesAnnotationBlock();
        /// <summary>
        /// Series view models at the same indices as seriesSettings and seriesSource; InsertSeries
        /// and RemoveSeries keep all three in step.
        /// </summary>
        private readonly List<ISeriesViewModel> series = new List<ISeriesViewModel>();
        /// <summary>
        /// The series' chart models in series order, as the surface shows them.
        /// </summary>
        private readonly ObservableCollection<IChartSeriesViewModel> seriesSource = new ObservableCollection<IChartSeriesViewModel>();
        /// <summary>
        /// The blocks that Dispose releases; filled only by AddBlock.
        /// </summary>
        private readonly List<IDisposable> blocks = new List<IDisposable>();
        private readonly UserCreatedAnnotationBlock userAnnotations;
        private readonly OrdersAnnotationBlock orders;
        private readonly YesterdayCloseAnnotationBlock yesterdayClose;
        private readonly PositionsAnnotationBlock positions;
        private readonly IDisposable pointsRemovedSubscription;
        /// <summary>
        /// The collection being listened to; it is replaced whole when PanelSettings.Series is
        /// reassigned.
        /// </summary>
        private ObservableCollection<ISeriesSettings> seriesSettings;
        /// <summary>
        /// Null until Attach; SyncRenderableSeries does nothing before then.
        /// </summary>
        private SciChartSurface surface;

        public ChartPanelViewModel(IDispatcherProvider uiDispatcher, PanelSettings settings, IChartSettingsFrontend chartSettings,
            IChartControlPresenter presenter, IPointCoordinateManager<DateTime> coordinateManager)
        {
            Settings = settings;
            this.presenter = presenter;
            this.coordinateManager = coordinateManager;
            Context = PanelLayerContext.Create(uiDispatcher, settings, chartSettings);
            // Proxy that runs the UI-side handlers on the UI dispatcher. The settings, collection
            // and most series handlers below are attached through it, so events raised on other
            // threads are handled there.
            uiResolver = DispatcherResolvingProxyCreator.Instance.Create<IChartPanelViewModelUI>(this, uiDispatcher);

            annotationManager.AddItemBlock(dayFrames);
            annotationManager.AddItemBlock(lastValueMarkers);
            AddBlock(userAnnotations = UserCreatedAnnotationBlock.Create(uiDispatcher, settings, presenter.AnnotationProvider,
                new PanelCoordinateValueProvider(this, coordinateManager), Context, UserAnnotationsZIndex));
            AddBlock(yesterdayClose = YesterdayCloseAnnotationBlock.Create(uiDispatcher, Context, YesterdayCloseZIndex));
            AddBlock(orders = OrdersAnnotationBlock.Create(uiDispatcher, Context, OrdersZIndex));
            AddBlock(positions = PositionsAnnotationBlock.Create(uiDispatcher, Context, PositionsZIndex));
            AddBlock(AlertsAnnotationBlock.Create(uiDispatcher, Context, AlertsZIndex));

            // Removals come in bursts when a series is reloaded, so the day frames are rebuilt once
            // the burst is over.
            pointsRemovedSubscription = Observable.FromEventPattern<EventHandler, EventArgs>(h => PointsRemoved += h, h => PointsRemoved -= h)
                .Throttle(TimeSpan.FromMilliseconds(100))
                .Subscribe(uiResolver.OnPointsRemovedNotification);

            // Dispose removes a delegate built from the same target and method, which compares
            // equal, so the detach works.
            settings.PropertyChanged += uiResolver.OnSettingsPropertyChanged;
            // Builds the initial series inside the constructor, so the view models exist before
            // Attach is called.
            SetSeriesSettingsCollection(settings.Series);
        }

        private void AddBlock<TBlock>(TBlock block) where TBlock : IItemBlock<IAnnotationViewModel>, IDisposable
        {
            // Blocks added here are both shown on the surface and disposed by Dispose.
            annotationManager.AddItemBlock(block);
            blocks.Add(block);
        }

        public PanelSettings Settings { get; }

        public PanelLayerContext Context { get; }

        /// <summary>
        /// Values under the cursor, shared with the panel's cursor modifier.
        /// </summary>
        public ChartDataObject SeriesData { get; set; }

        public SciChartSurface Surface => surface;

        /// <summary>
        /// First series whose settings are marked IsMain; null when none is.
        /// </summary>
        public ISeriesViewModel MainSeries => series.FirstOrDefault(s => s.SeriesSettings.IsMain);

        /// <summary>
        /// Bar length in seconds of the main series, or of the first one; a minute with no series.
        /// </summary>
        public int BarTimeFrame => (MainSeries ?? series.FirstOrDefault())?.BarTimeFrame ?? (int)TimeFrame.Minute;

        /// <summary>
        /// Write-only: the value is passed to the order, yesterday-close and position blocks, and
        /// there is nothing to read back.
        /// </summary>
        public double LotSize
        {
            set
            {
                orders.LotSize = value;
                yesterdayClose.LotSize = value;
                positions.LotSize = value;
            }
        }

        public event EventHandler<SeriesArgs> SeriesSnapshotLoaded;
        public event SeriesViewModelHandler<DateTime> SeriesRemoved;
        public event SeriesViewModelIndexHandler SeriesBecameMain;
        public event PanelPointHandler<DateTime, IDataPoint<DateTime>> PointAdded;
        public event EventHandler StartedLoading;
        public event EventHandler StoppedLoading;
        /// <summary>
        /// Private and raised once per removed point; the throttle in the constructor turns a burst
        /// of these into one day-frame rebuild.
        /// </summary>
        private event EventHandler PointsRemoved;

        /// <summary>
        /// Shows the panel on a surface: its axes, series, annotations and modifiers, each modifier
        /// enabled in the mouse modes it acts in; the cursor, rollover and alerts creator act in all.
        /// </summary>
        public void Attach(SciChartSurface newSurface)
        {
            surface = newSurface;
            // Axes and modifiers are built only on a surface that has no X axis yet, so attaching
            // to the same surface again does not stack a second set.
            if (surface.XAxes.Count == 0)
            {
                surface.XAxes.Add(new CustomLabelsCategoryDateTimeAxis { MinorsPerMajor = 2 });
                surface.YAxes.Add(new CustomNumericAxis());
                var pan = new PanModifier();
                // The two-way binding keeps the pan modifier's range and the X axis visible range
                // equal whichever side changes.
                BindingOperations.SetBinding(pan, PanModifier.VisibleRangeProperty,
                    new Binding(nameof(AxisBase.VisibleRange)) { Source = surface.XAxes[0], Mode = BindingMode.TwoWay });
                var annotationCreation = new CustomCollectionAnnotationCreationModifier { AnnotationCreator = userAnnotations };
                BindingOperations.SetBinding(annotationCreation, CustomCollectionAnnotationCreationModifier.BindableAnnotationTypeProperty,
                    new Binding("ChartSettings.AnnotationType") { Source = Context });
                // The alerts creator is given the live chart series collection, so it follows
                // series that are inserted or removed later.
                var alertsCreator = new AlertsCreatorModifier { ChartSeries = seriesSource };
                BindingOperations.SetBinding(alertsCreator, AlertsCreatorModifier.TickerProperty, new Binding("ChartSettings.Ticker") { Source = Context });
                surface.ChartModifier = new ModifierGroup(
                    EnabledIn(pan, ChartMouseInteractionMode.Pan),
                    EnabledIn(new SmartMouseWheelZoomModifier(), ChartMouseInteractionMode.Zoom),
                    EnabledIn(new XAxisMasterDragModifier(), ChartMouseInteractionMode.Zoom),
                    // A click that is no drag selects while panning too.
                    EnabledIn(new SmartSeriesSelectionModifier(), ChartMouseInteractionMode.Select, ChartMouseInteractionMode.Pan),
                    EnabledIn(annotationCreation, ChartMouseInteractionMode.Annotation),
                    new SafeLabelsAllOverCursorModifier(), new SafeRolloverModifier(), alertsCreator);
            }
            // Done on every attach, whether or not axes were built, so the surface always shows
            // this panel's annotations.
            surface.Annotations = annotationManager.Annotations;
            SubscribeSurface(Settings.RenderHQ);
        }

        private ChartModifierBase EnabledIn(ChartModifierBase modifier, params ChartMouseInteractionMode[] modes)
        {
            // IsEnabled follows the context's mode: the converter yields true only when the
            // current mode is one of those given. For example, the selection modifier is on in
            // Select and Pan and off in Zoom and Annotation.
            BindingOperations.SetBinding(modifier, UIElement.IsEnabledProperty, new Binding(nameof(PanelLayerContext.MouseInteractionMode))
                { Source = Context, Converter = new FunctionMappedConverter(mode => modes.Contains((ChartMouseInteractionMode)mode)) });
            return modifier;
        }

        private void SyncRenderableSeries()
        {
            // Before Attach there is no surface. The series stay in seriesSource and reach the
            // surface when Attach calls SubscribeSurface.
            if (surface == null)
                return;
            // Clearing and refilling, rather than patching, keeps the surface's order equal to
            // seriesSource's order, and so to series order.
            surface.RenderableSeries.Clear();
            foreach (var chartSeries in seriesSource)
                surface.RenderableSeries.Add(chartSeries.RenderSeries);
        }

        private void OnChartSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new display style brings a new renderer.
            SyncRenderableSeries();
        }

        public void RebuildSeriesViewModels()
        {
            // Removes from the end, so the indices still to be removed stay valid.
            for (int i = series.Count - 1; i >= 0; i--)
                RemoveSeries(i);
            // Re-creates every series from the current settings, at matching indices.
            for (int i = 0; i < seriesSettings.Count; i++)
                InsertSeries(i, seriesSettings[i]);
        }

        public void InsertSeries(int seriesIndex, ISeriesSettings newSeriesSettings)
        {
            var viewModel = presenter.SeriesProvider.GetSeries(newSeriesSettings, Context);
            series.Insert(seriesIndex, viewModel);
            // Registered here and started only at the end; RemoveSeries unregisters before
            // disposing.
            coordinateManager.Register(viewModel);
            // Handlers that touch panel state go through the UI resolver. The point and loading
            // handlers are attached directly and run on whichever thread raises them.
            viewModel.SnapshotLoaded += uiResolver.OnSeriesSnapshotLoaded;
            viewModel.PropertyChanged += uiResolver.OnSeriesPropertyChanged;
            viewModel.BecameMain += uiResolver.OnSeriesBecameMain;
            viewModel.PointsReset += uiResolver.OnSeriesPointsReset;
            viewModel.PointAdded += OnSeriesPointAdded;
            viewModel.PointRemoved += OnSeriesPointRemoved;
            viewModel.StartedLoading += OnSeriesStartedLoading;
            viewModel.StoppedLoading += OnSeriesStoppedLoading;
            if (viewModel is IExtendedSeriesViewModel extended)
            {
                // Markers exist only for extended series, so their list can be shorter than
                // series. Math.Min clamps the index: inserting series 3 when there are two markers
                // appends at index 2.
                lastValueMarkers.ItemCollection.Insert(Math.Min(seriesIndex, lastValueMarkers.ItemCollection.Count), new LastValueMarkerViewModel(extended));
                // Each extended series also brings its market-state block and any extra annotation
                // blocks, which are shown alongside the panel's own.
                annotationManager.AddItemBlock(extended.MarketStates);
                foreach (var block in extended.AdditionalAnnotations)
                    annotationManager.AddItemBlock(block);
            }
            // Watching the chart model lets a new renderer reach the surface through
            // OnChartSeriesPropertyChanged.
            viewModel.ChartSeriesViewModel.PropertyChanged += OnChartSeriesPropertyChanged;
            seriesSource.Insert(seriesIndex, viewModel.ChartSeriesViewModel);
            SyncRenderableSeries();
            // Started only after every handler and collection is in place.
            viewModel.Start();
        }

        public void RemoveSeries(int seriesIndex)
        {
            var viewModel = series[seriesIndex];
            viewModel.SnapshotLoaded -= uiResolver.OnSeriesSnapshotLoaded;
            viewModel.PropertyChanged -= uiResolver.OnSeriesPropertyChanged;
            viewModel.BecameMain -= uiResolver.OnSeriesBecameMain;
            viewModel.PointsReset -= uiResolver.OnSeriesPointsReset;
            viewModel.PointAdded -= OnSeriesPointAdded;
            viewModel.PointRemoved -= OnSeriesPointRemoved;
            viewModel.StartedLoading -= OnSeriesStartedLoading;
            viewModel.StoppedLoading -= OnSeriesStoppedLoading;
            viewModel.ChartSeriesViewModel.PropertyChanged -= OnChartSeriesPropertyChanged;
            if (viewModel is IExtendedSeriesViewModel extended)
            {
                // Found by equality with a new marker for the same series rather than by index,
                // since marker indices need not match series indices.
                lastValueMarkers.ItemCollection.Remove(new LastValueMarkerViewModel(extended));
                annotationManager.RemoveItemBlock(extended.MarketStates);
                foreach (var block in extended.AdditionalAnnotations)
                    annotationManager.RemoveItemBlock(block);
            }
            // Taken out of the shared coordinate manager before it is disposed, the reverse of
            // InsertSeries.
            coordinateManager.Unregister(viewModel);
            series.RemoveAt(seriesIndex);
            seriesSource.RemoveAt(seriesIndex);
            SyncRenderableSeries();
            // Disposed after it has left every collection; SeriesRemoved is raised last, with the
            // disposed view model.
            viewModel.Dispose();
            SeriesRemoved?.Invoke(viewModel);
        }

        /// <summary>
        /// Marks the start of each day after the first on intraday charts.
        /// </summary>
        public void InsertDayFrameAtIndex(int newIndex)
        {
            dayFrames.InsertFrameAt(newIndex);
        }

        public void SetSeriesSettingsCollection(ObservableCollection<ISeriesSettings> newCollection)
        {
            // Detaches from the old collection first, so its later changes no longer reach this
            // panel.
            if (seriesSettings != null)
                seriesSettings.CollectionChanged -= uiResolver.OnSeriesCollectionChanged;
            seriesSettings = newCollection;
            seriesSettings.CollectionChanged += uiResolver.OnSeriesCollectionChanged;
            // A new collection always rebuilds every series, even those whose settings were also
            // in the old collection.
            RebuildSeriesViewModels();
        }

        public void OnSeriesBecameMain(ISeriesViewModel<DateTime> seriesViewModel)
        {
            var viewModel = (ISeriesViewModel)seriesViewModel;
            // Passes the series' index in this panel, or -1 if it is not in this panel.
            SeriesBecameMain?.Invoke(this, viewModel, series.IndexOf(viewModel));
        }

        public void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Add and Remove are applied item by item at their indices; Replace, Move and Reset
            // rebuild everything.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items go in at consecutive indices from NewStartingIndex: two items at 3
                    // become series 3 and 4.
                    for (int i = 0; i < args.NewItems.Count; i++)
                        InsertSeries(args.NewStartingIndex + i, (ISeriesSettings)args.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removed from the highest index down, so each index still points at its own
                    // series.
                    for (int i = args.OldItems.Count - 1; i >= 0; i--)
                        RemoveSeries(args.OldStartingIndex + i);
                    break;
                default:
                    RebuildSeriesViewModels();
                    break;
            }
        }

        public void OnSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only bar-length changes matter here, because BarTimeFrame depends on the main or
            // first series.
            if (e.PropertyName == nameof(ISeriesViewModel.BarTimeFrame))
                RaisePropertyChanged(nameof(BarTimeFrame));
        }

        public void OnSeriesSnapshotLoaded(object sender, EventArgs e)
        {
            var viewModel = (ISeriesViewModel)sender;
            // Only the main series drives day frames; other series just raise
            // SeriesSnapshotLoaded.
            if (viewModel == MainSeries)
                RebuildDayFrames(viewModel);
            SeriesSnapshotLoaded?.Invoke(this, new SeriesArgs(viewModel));
        }

        private void RebuildDayFrames(ISeriesViewModel viewModel)
        {
            // Cleared first, so a series of a day or longer, or one with a non-positive bar
            // length, ends with no frames.
            dayFrames.ItemCollection.Clear();
            if (viewModel.BarTimeFrame <= 0 || viewModel.BarTimeFrame >= (int)TimeFrame.Day)
                return;
            // Held under the series' point lock so the coordinates cannot change during the scan.
            lock (viewModel.PointSync)
            {
                var coordinates = viewModel.PointCoordinates;
                // A frame goes at each index whose date differs from the one before. Bars at 15:50
                // and 15:55 on one day, then 09:30 the next, give one frame at index 2.
                for (int i = 1; i < coordinates.Count; i++)
                    if (coordinates[i].Date != coordinates[i - 1].Date)
                        InsertDayFrameAtIndex(i);
            }
        }

        public void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reassigning the whole series collection rebinds to the new one and rebuilds all
            // series.
            if (e.PropertyName == nameof(PanelSettings.Series))
            {
                SetSeriesSettingsCollection(Settings.Series);
            }
            else if (e.PropertyName == nameof(PanelSettings.RenderHQ))
            {
                // A render quality change takes the renderers off the surface and puts them back.
                UnsubscribeDirectXSurface();
                SubscribeSurface(Settings.RenderHQ);
            }
        }

        public void OnPointsRemovedNotification(EventPattern<EventArgs> e)
        {
            var main = MainSeries;
            // Runs once the throttle settles; with no main series, the frames stay as they are.
            if (main != null)
                RebuildDayFrames(main);
        }

        public void OnSeriesPointsReset(object sender, EventArgs e)
        {
            // Only a reset of the main series clears frames; they come back on its next snapshot,
            // a removal rebuild or an added point.
            if (sender == MainSeries)
                dayFrames.ItemCollection.Clear();
        }

        /// <summary>
        /// The stand-in renderer has no DirectX surface, so detaching leaves only the series to
        /// take off the surface.
        /// </summary>
        public void UnsubscribeDirectXSurface()
        {
            surface?.RenderableSeries.Clear();
        }

        public void SubscribeSurface(RenderQuality renderQuality)
        {
            SyncRenderableSeries();
        }

        private void OnSeriesPointAdded(ISeriesViewModel<DateTime> sender, IDataPoint<DateTime> point, int index)
        {
            var viewModel = (ISeriesViewModel)sender;
            // Adds a frame only for an intraday main series, and only when the new point starts a
            // day. Index 0 never gets a frame, and the index must lie inside the coordinates so
            // that the point before it exists.
            if (viewModel == MainSeries && index > 0 && viewModel.BarTimeFrame > 0 && viewModel.BarTimeFrame < (int)TimeFrame.Day
                && index < viewModel.PointCoordinates.Count && viewModel.PointCoordinates[index - 1].Date != point.X.Date)
                uiResolver.InsertDayFrameAtIndex(index);
            PointAdded?.Invoke(this, viewModel, point, index);
        }

        private void OnSeriesPointRemoved(ISeriesViewModel<DateTime> sender, IDataPoint<DateTime> point, int index)
        {
            // Each removal is only signalled here; the rebuild waits for the throttle.
            PointsRemoved?.Invoke(this, EventArgs.Empty);
        }

        private void OnSeriesStartedLoading(object sender, EventArgs e) => StartedLoading?.Invoke(this, e);

        private void OnSeriesStoppedLoading(object sender, EventArgs e) => StoppedLoading?.Invoke(this, e);

        public void Dispose()
        {
            // The context is marked as disposing before handlers and series are taken down.
            Context.SetDisposing();
            Settings.PropertyChanged -= uiResolver.OnSettingsPropertyChanged;
            seriesSettings.CollectionChanged -= uiResolver.OnSeriesCollectionChanged;
            // Ends the throttled stream first, so a rebuild still pending does not run while the
            // panel is torn down.
            pointsRemovedSubscription.Dispose();
            // Removed from the end, as in a rebuild, so each series is unregistered, disposed and
            // reported through SeriesRemoved.
            for (int i = series.Count - 1; i >= 0; i--)
                RemoveSeries(i);
            // Only blocks added through AddBlock are disposed here; the day frames and last-value
            // markers are not in this list.
            foreach (var block in blocks)
                block.Dispose();
            annotationManager.Dispose();
        }
    }
}
