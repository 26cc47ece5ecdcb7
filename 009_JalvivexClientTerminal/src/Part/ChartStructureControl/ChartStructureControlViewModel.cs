/*
 * Keeps a tree of panel, series and annotation view models in step with a chart's settings, for a
 * structure editor where the user reorders, moves and deletes items. ApplySettings stores the
 * settings and builds the panel list. Each panel, series and annotation collection is watched by a
 * DelegateCollectionSubscriptionHelper whose add, remove and move callbacks go through uiResolver
 * to the OnPanel*, OnSeries* and OnAnnotation* handlers. Every subscription stores an unsubscriber
 * delegate keyed by its settings object, and removals run these to detach handlers and dispose
 * wrappers. Annotations are kept per ticker string, using the chart's current Ticker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Indicator;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings.Mgmt;
using Jalvivex.ClientTerminal.Part.ChartStructureControl.Items;
using Jalvivex.ClientTerminal.Part.WpfMessageBoxForm;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Common.Utils.LazyCreation;
using NLog;

namespace Jalvivex.ClientTerminal.Part.ChartStructureControl
{
    /// <summary>
    /// Abstract, so callers get an instance through Create rather than a constructor.
    /// </summary>
    public abstract class ChartStructureControlViewModel : AutoNotifyBaseClass, IDisposable, IChartStructureControlViewModelUI, IChartStructureControlViewModelBg, IChartSettingsManager
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filled through out parameters by SetupContextResolution in the constructor; collection
        /// and property callbacks are routed through uiResolver instead of calling the explicit
        /// interface members directly.
        /// </summary>
        private readonly IChartStructureControlViewModelUI uiResolver;
        private readonly IChartStructureControlViewModelBg backgroundResolver;
        /// <summary>
        /// Undoes the context resolution setup; disposed last in Dispose.
        /// </summary>
        private readonly IDisposable contextResolverHandle;

        /// <summary>
        /// Kept in the same order as chartSettings.Panels, because indexes from the collection
        /// callbacks are used directly for Insert, RemoveAt and Move.
        /// </summary>
        private readonly ObservableCollection<PanelSettingsViewModel> panels = new ObservableCollection<PanelSettingsViewModel>();
        /// <summary>
        /// Replaced on every ApplySettings, after the previous one is disposed.
        /// </summary>
        private DelegateCollectionSubscriptionHelper<PanelSettings> panelCollectionSubscription;
        private IChartSettingsFrontend chartSettings;
        /// <summary>
        /// Maps each wrapped series to its owning panel; filled in OnSeriesAdded with Add, so a
        /// series object registered twice throws, and cleared by that series' unsubscriber. The
        /// move and delete methods use it to find the source panel.
        /// </summary>
        private readonly Dictionary<ISeriesSettings, PanelSettings> seriesToPanelDict = new Dictionary<ISeriesSettings, PanelSettings>();
        /// <summary>
        /// Outer key is the ticker, inner key the annotation; entries are overwritten, not added,
        /// so re-adding an annotation does not throw.
        /// </summary>
        private readonly Dictionary<string, Dictionary<IAnnotationSettings, PanelSettings>> annotationToPanelDict = new Dictionary<string, Dictionary<IAnnotationSettings, PanelSettings>>();
        /// <summary>
        /// At most one helper per ticker and panel; AnnotationSubscription returns early when the
        /// pair already exists.
        /// </summary>
        private readonly Dictionary<string, Dictionary<PanelSettings, DelegateCollectionSubscriptionHelper<IAnnotationSettings>>> annotationSubscriptions = new Dictionary<string, Dictionary<PanelSettings, DelegateCollectionSubscriptionHelper<IAnnotationSettings>>>();
        /// <summary>
        /// Each delegate removes its own entry when run, so callers must copy the values before
        /// iterating.
        /// </summary>
        private readonly Dictionary<PanelSettings, Action> panelUnsubscribers = new Dictionary<PanelSettings, Action>();

        private readonly Dictionary<ISeriesSettings, Action> seriesUnsubscribers = new Dictionary<ISeriesSettings, Action>();
        // "TickerExchange" -> Annotation -> Unsubscriber
        private readonly Dictionary<string, Dictionary<IAnnotationSettings, Action>> annotationUnsubscribers = new Dictionary<string, Dictionary<IAnnotationSettings, Action>>();

        /// <summary>
        /// Matched against PropertyChanged names in OnSeriesChanged.
        /// </summary>
        private static readonly string parentSettingsPropertyName = "ParentSettings";
        /// <summary>
        /// Builds "ParentSettings.ParentSettings", so a notification named for the parent's parent
        /// is treated the same as one for the parent.
        /// </summary>
        private static readonly string parentSettingsParentSettingsPropertyName = parentSettingsPropertyName + "." + parentSettingsPropertyName;


        /// <summary>
        /// Assigned only by UpdateAvailableSources, so TickerCount and the two source properties
        /// need at least one earlier call to it before they are read.
        /// </summary>
        private LazyCreator<int> lazyTickerCount;
        private LazyCreator<List<SeriesSettingsTitleViewModel>> lazyAvailableOhlcSources;
        private LazyCreator<List<SeriesSettingsTitleViewModel>> lazyAvailableSingleSources;

        // Last added item for item expanding need optimization
        ItemViewModel lastAddedItem;

        /// <summary>
        /// Sets up context resolution for this object, receiving both resolvers through out
        /// parameters and keeping the returned handle for Dispose.
        /// </summary>
        protected ChartStructureControlViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
        { contextResolverHandle = ContextResolutionUtil.SetupContextResolution<ChartStructureControlViewModel, IChartStructureControlViewModelUI, IChartStructureControlViewModelBg>(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver); }

        /// <summary>
        /// Asks ContextCheckingProxyCreator for a concrete instance of this abstract type, bound to
        /// the given UI dispatcher.
        /// </summary>
        public static ChartStructureControlViewModel Create(IDispatcherProvider uiDispatcher)
        { return ContextCheckingProxyCreator.Instance.Create<ChartStructureControlViewModel, IChartStructureControlViewModelUI, IChartStructureControlViewModelBg>(uiDispatcher); }

        /// <summary>
        /// Panel unsubscribers run first, while the dictionaries they read and the series and
        /// annotation unsubscribers they call are still filled; the panel collection subscription
        /// and the context handle are released afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            UnsubscribeAllPanels();
            panelCollectionSubscription.Dispose();
            contextResolverHandle.Dispose();
        }

        /// <summary>
        /// May be called again with new settings; InitPanelsCollection tears down the old panel
        /// view models before building new ones.
        /// </summary>
        public void ApplySettings(IChartSettingsFrontend settings)
        {
            chartSettings = settings;
            InitPanelsCollection();
        }

        private IChartControlSettingsManager settingsManager;
        public IChartControlSettingsManager SettingsManager
        {
            get { return settingsManager; }
            set
            {
                settingsManager = value;
                RaisePropertyChanged(nameof(SettingsManager));
            }
        }

        public ObservableCollection<PanelSettingsViewModel> Panels
        { get { return panels; } }

        public virtual object SelectedItem { get; set; }

        /// <summary>
        /// Counts distinct tickers among bar series; for example three bar series on tickers A, A
        /// and B give 2. Computed on first read after each UpdateAvailableSources.
        /// </summary>
        public int TickerCount
        { get { return lazyTickerCount.Component; } }

        /// <summary>
        /// Stores the new wrapper and, if its settings are already selected, sets ExpandingNeeded
        /// at once; later IsSelected changes arrive through OnSeriesChanged or OnAnnotationChanged.
        /// Other item types are stored without further action.
        /// </summary>
        private void SetLastAddedItem(ItemViewModel value)
        {
            lastAddedItem = value;
            var series = lastAddedItem as SeriesSettingsViewModel;
            if (series != null)
            {
                UpdateLastAddedItemExpandingNeeded(series.Settings);
                return;
            }
            var annotation = lastAddedItem as AnnotationSettingsViewModel;
            if (annotation != null)
            {
                UpdateLastAddedItemExpandingNeeded(annotation.Settings);
                return;
            }
        }

        /// <summary>
        /// The flag is set on the last added series wrapper, whichever series reported IsSelected;
        /// when the last added item was an annotation, nothing changes. It is only ever set to true
        /// here.
        /// </summary>
        private void UpdateLastAddedItemExpandingNeeded(ISeriesSettings settings)
        {
            if (settings.IsSelected)
            {
                var item = lastAddedItem as SeriesSettingsViewModel;
                if (item != null)
                {
                    item.ExpandingNeeded = true;
                }
            }
        }

        /// <summary>
        /// Same rule as the series overload: only a last added annotation wrapper gets
        /// ExpandingNeeded, and only when the given settings are selected.
        /// </summary>
        private void UpdateLastAddedItemExpandingNeeded(IAnnotationSettings settings)
        {
            if (settings.IsSelected)
            {
                var item = lastAddedItem as AnnotationSettingsViewModel;
                if (item != null)
                {
                    item.ExpandingNeeded = true;
                }
            }
        }

        /// <summary>
        /// Tears down old view models, resubscribes to the new panel collection, then adds the
        /// panels that already exist by hand in their current order.
        /// </summary>
        private void InitPanelsCollection()
        {
            // Passing -1 selects the reset path of OnPanelRemoved, which unsubscribes and clears
            // every panel on its first call; later iterations find panels empty and do nothing.
            // The list is copied because panels is cleared during the loop.
            foreach (PanelSettingsViewModel panel in panels.ToList()){ uiResolver.OnPanelRemoved(panel.Settings, -1); }
            if (panelCollectionSubscription != null) { panelCollectionSubscription.Dispose(); }
            panelCollectionSubscription = new DelegateCollectionSubscriptionHelper<PanelSettings>(chartSettings.Panels, chartSettings.Panels, uiResolver.OnPanelAdded, uiResolver.OnPanelRemoved, uiResolver.OnPanelMoved, false);
            foreach (PanelSettings panel in chartSettings.Panels){ uiResolver.OnPanelAdded(panel, chartSettings.Panels.IndexOf(panel)); }
        }

        /// <summary>
        /// A panel with no registered unsubscriber is logged as an error instead of throwing.
        /// </summary>
        private void UnsubscribePanel(PanelSettings panel)
        {
            Action action;
            if (panelUnsubscribers.TryGetValue(panel, out action)) { action(); }
            else { logger.Error("Unsubscriber for panel {0} [{1}] was not found.", panel, panel == null ? "<null>" : panel.GetType().FullName); }
        }

        private void UnsubscribeSeries(ISeriesSettings series)
        {
            Action action;
            if (seriesUnsubscribers.TryGetValue(series, out action)) { action(); }
            else { logger.Error("Unsubscriber for series {0} [{1}] was not found.", series, series == null ? "<null>" : series.GetType().FullName); }
        }

        /// <summary>
        /// The ticker must already be a key in annotationUnsubscribers, since the indexer is used;
        /// only a missing annotation under that ticker is logged.
        /// </summary>
        private void UnsubscribeAnnotation(string ticker, IAnnotationSettings annotation)
        {
            Action action;
            if (annotationUnsubscribers[ticker].TryGetValue(annotation, out action)) { action(); }
            else { logger.Error("Unsubscriber for annotation {0} [{1}] was not found.", annotation, annotation == null ? "<null>" : annotation.GetType().FullName); }
        }

        /// <summary>
        /// The values are copied because each unsubscriber removes its own entry from
        /// panelUnsubscribers, and changing a Dictionary while enumerating it throws.
        /// </summary>
        private void UnsubscribeAllPanels()
        {
            foreach(Action unsubscriber in new List<Action>(panelUnsubscribers.Values)){ unsubscriber(); }
        }

        /// <summary>
        /// Goes by the panel's current settings series; any series without an unsubscriber is
        /// logged by UnsubscribeSeries.
        /// </summary>
        private void UnsubscribeAllChildSeries(PanelSettings panel)
        {
            foreach(var series in panel.Series){ UnsubscribeSeries(series); }
        }

        /// <summary>
        /// Reads the chart's ticker at call time; a panel with no annotation collection for it
        /// yields an empty collection, so nothing runs.
        /// </summary>
        private void UnsubscribeAllChildAnnotations(PanelSettings panel)
        {
            foreach(var annotation in panel.Annotations.GetValueOrDefault(chartSettings.Ticker, ()=> new ObservableCollection<IAnnotationSettings>())){ UnsubscribeAnnotation(chartSettings.Ticker, annotation); }
        }

        /// <summary>
        /// Creates the annotation collection subscription for this panel under the current ticker.
        /// The callbacks read chartSettings.Ticker when they fire, not when the subscription is
        /// made.
        /// </summary>
        private void AnnotationSubscription(PanelSettingsViewModel viewModel)
        {
            if (annotationSubscriptions.ContainsKey(chartSettings.Ticker) &&
                annotationSubscriptions[chartSettings.Ticker].ContainsKey(viewModel.Settings))
                return;
            // A panel with no annotation collection for the current ticker gets no subscription.
            if (!viewModel.Settings.Annotations.TryGetValue(chartSettings.Ticker, out ObservableCollection<IAnnotationSettings> collection))
                return;
            DelegateCollectionSubscriptionHelper<IAnnotationSettings> annotationSubscription = new DelegateCollectionSubscriptionHelper<IAnnotationSettings>(collection,
                collection,
                (s, i) => uiResolver.OnAnnotationAdded(viewModel, s, i, chartSettings.Ticker),
                (s, i) => uiResolver.OnAnnotationRemoved(viewModel, s, i, chartSettings.Ticker),
                (s, i1, i2) => uiResolver.OnAnnotationMoved(viewModel, s, i1, i2, chartSettings.Ticker),
                false);
            // The first panel for a ticker creates that ticker's inner dictionary; later panels
            // are added to it, where Add throws on a duplicate panel, which the early return above
            // prevents.
            if (!annotationSubscriptions.ContainsKey(chartSettings.Ticker)) {
                annotationSubscriptions.Add(chartSettings.Ticker, new Dictionary<PanelSettings, DelegateCollectionSubscriptionHelper<IAnnotationSettings>> { { viewModel.Settings, annotationSubscription } });
            } else {
                annotationSubscriptions[chartSettings.Ticker].Add(viewModel.Settings, annotationSubscription);
            }
        }

        /// <summary>
        /// Disposes the helper for this ticker and panel and drops the ticker key once its last
        /// panel is gone; returns quietly when nothing is registered.
        /// </summary>
        private void AnnotationRemoval(PanelSettingsViewModel viewModel, string ticker)
        {
            // Remove item from collection subscriptions
            if (!annotationSubscriptions.TryGetValue(ticker, out var panelSubscriptions) || !panelSubscriptions.TryGetValue(viewModel.Settings, out DelegateCollectionSubscriptionHelper<IAnnotationSettings> subscription))
                return;
            // Remove collection subscription
            panelSubscriptions.Remove(viewModel.Settings);
            // Dispose subscription helper
            subscription.Dispose();
            // Remove ticker
            if (panelSubscriptions.Count == 0)
            {
                annotationSubscriptions.Remove(ticker);
            }
        }

        /// <summary>
        /// Builds the panel wrapper and fills it with the existing series and annotations before
        /// inserting it, then subscribes to the series, annotation and property changes and
        /// registers one unsubscriber that undoes all of it.
        /// </summary>
        void IChartStructureControlViewModelUI.OnPanelAdded(PanelSettings item, int index)
        {
            // The settings object is passed as the wrapper's constructor argument.
            PanelSettingsViewModel wrapper = AutoNotifyPropertyChangedProxyCreator.Instance.Create<PanelSettingsViewModel>(item);

            for(int i = 0; i < item.Series.Count; i++)
            {
                uiResolver.OnSeriesAdded(wrapper, item.Series[i], i);
            }

            // add annotation
            if (item.Annotations.TryGetValue(chartSettings.Ticker, out ObservableCollection<IAnnotationSettings> collection))
            {
                for(int i = 0; i < collection.Count; i++)
                {
                    uiResolver.OnAnnotationAdded(wrapper, collection[i], i, chartSettings.Ticker);
                }
            }
            // The index comes from the collection callback or from IndexOf in
            // InitPanelsCollection, matching the settings order.
            panels.Insert(index, wrapper);

            var seriesSubscription = new DelegateCollectionSubscriptionHelper<ISeriesSettings>(item.Series,
                                                                                               item.Series,
                                                                                               (s, i) => uiResolver.OnSeriesAdded(wrapper, s, i),
                                                                                               (s, i) => uiResolver.OnSeriesRemoved(wrapper, s, i),
                                                                                               (s, i1, i2) => uiResolver.OnSeriesMoved(wrapper, s, i1, i2),
                                                                                               false);

            AnnotationSubscription(wrapper);
            // Subscribe on panel properties change
            PropertyChangedEventHandler panelPropertyChanged = (sender, e) => uiResolver.OnPanelChanged((PanelSettings) sender, e.PropertyName);
            item.PropertyChanged += panelPropertyChanged;

            // Register subscription
            string ticker = chartSettings.Ticker;
            // Dictionary.Add throws if the same PanelSettings object is still registered, so a
            // panel must be removed before being added again. The captured ticker is the one used
            // for AnnotationRemoval, while UnsubscribeAllChildAnnotations reads the chart's ticker
            // when it runs.
            panelUnsubscribers.Add(item, () => {
                UnsubscribeAllChildSeries(item);
                UnsubscribeAllChildAnnotations(item);
                item.PropertyChanged -= panelPropertyChanged;
                seriesSubscription.Dispose();
                AnnotationRemoval(wrapper, ticker);
                // Removing its own entry keeps UnsubscribePanel from finding a stale delegate
                // later.
                panelUnsubscribers.Remove(item);
            });
        }

        /// <summary>
        /// An oldindex of -1 marks a collection reset: every panel is unsubscribed and the list
        /// cleared in one go. For example, a reset with three panels runs all three unsubscribers
        /// and then clears the list.
        /// </summary>
        void IChartStructureControlViewModelUI.OnPanelRemoved(PanelSettings item, int oldindex)
        {
            if (oldindex != -1) // normal series removal
            {
                UnsubscribePanel(item);
                panels.RemoveAt(oldindex);
            }
            else //Collection Reset
            {
                if (panels.Count > 0)
                { //Collection Reset call. different time
                    UnsubscribeAllPanels();
                    panels.Clear();
                }
            }
        }

        /// <summary>
        /// Sources are rebuilt because their order follows panel order.
        /// </summary>
        void IChartStructureControlViewModelUI.OnPanelMoved(PanelSettings item, int oldindex, int newindex)
        {
            panels.Move(oldindex, newindex);
            UpdateAvailableSources();
        }

        /// <summary>
        /// Panel property changes are subscribed to but cause no action here.
        /// </summary>
        void IChartStructureControlViewModelUI.OnPanelChanged(PanelSettings item, string propertyName)
        {
        }

        /// <summary>
        /// Registers the series against its panel, wraps it with this object passed as the
        /// wrapper's second constructor argument, inserts the wrapper at the callback index, and
        /// stores an unsubscriber that reverses each step.
        /// </summary>
        void IChartStructureControlViewModelUI.OnSeriesAdded(PanelSettingsViewModel panel, ISeriesSettings item, int index)
        {
            seriesToPanelDict.Add(item, panel.Settings);
            var wrapper = AutoNotifyPropertyChangedProxyCreator.Instance.Create<SeriesSettingsViewModel>(new object[] { item, this });
            panel.Series.Insert(index, wrapper);

            // Subscribe on series properties change
            PropertyChangedEventHandler handler = (sender, e) => uiResolver.OnSeriesChanged(panel, (ISeriesSettings)sender, e.PropertyName);
            item.PropertyChanged += handler;

            // Register subscription
            seriesUnsubscribers.Add(item, () =>
            {
                seriesToPanelDict.Remove(item);
                wrapper.Dispose();
                item.PropertyChanged -= handler;
                seriesUnsubscribers.Remove(item);
            });

            // Update sources
            // Because HighPrice or SelectedIndicatorViewModel
            UpdateAvailableSources();

            // Cache last added item for item optimization
            SetLastAddedItem(wrapper);
        }

        /// <summary>
        /// A normal removal uses the index from the callback; the reset path takes the settings
        /// from the view model list, which still holds every wrapped series, unsubscribes each,
        /// then clears the list. Sources are refreshed in both cases.
        /// </summary>
        void IChartStructureControlViewModelUI.OnSeriesRemoved(PanelSettingsViewModel panel, ISeriesSettings item, int oldindex)
        {
            if (oldindex != -1)
            { //Activated when called from affter removal eventhandler
                UnsubscribeSeries(item);
                panel.Series.RemoveAt(oldindex);
            }
            else
            { //Collection Reset
                if (panel.Series.Count > 0)
                { //Collection Reset call. different time
                    foreach (var s in panel.Series.ToList()) { UnsubscribeSeries(s.Settings); }
                    panel.Series.Clear();
                }
            }

            // Update ticker and parent sources
            UpdateAvailableSources();
        }

        /// <summary>
        /// Order changes affect the source lists, hence the refresh.
        /// </summary>
        void IChartStructureControlViewModelUI.OnSeriesMoved(PanelSettingsViewModel panel, ISeriesSettings item, int oldindex, int newindex)
        {
            panel.Series.Move(oldindex, newindex);
            UpdateAvailableSources();
        }

        /// <summary>
        /// Parent, ticker and indicator parameter changes refresh the source lists and raise the
        /// matching event; a ticker change also reloads the panel's annotations for the chart
        /// ticker. IsSelected only updates the expanding flag. Other property names are ignored.
        /// </summary>
        void IChartStructureControlViewModelUI.OnSeriesChanged(PanelSettingsViewModel panel, ISeriesSettings item, string propertyName)
        {
            if (propertyName == parentSettingsPropertyName || propertyName == parentSettingsParentSettingsPropertyName)
            {
                UpdateAvailableSources();
                RaiseParentChanged(item);
            }
            else if (propertyName == "Ticker")
            {
                UpdateAvailableSources();
                UpdateAnnotations(panel);
                RaiseTickerChanged(item);
            }
            else if (propertyName == nameof(IIndicatorSeriesSettings.IndicatorParameters))
            {
                UpdateAvailableSources();
                RaiseParamsChanged(item);
            }
            else if (propertyName == nameof(ISeriesSettings.IsSelected))
            {
                UpdateLastAddedItemExpandingNeeded(item);
            }
        }

        /// <summary>
        /// Clears the annotation view models without running their unsubscribers and re-adds those
        /// of the current ticker. Because OnAnnotationAdded registers an unsubscriber only when
        /// none exists for that ticker and annotation, an annotation seen before keeps its first
        /// one.
        /// </summary>
        private void UpdateAnnotations(PanelSettingsViewModel panel)
        {
            // remove and add all annotation
            panel.Annotations.Clear();
            // A panel with no collection for this ticker gets an empty one, so the loop adds
            // nothing.
            ObservableCollection<IAnnotationSettings> collection = panel.Settings.Annotations.GetValueOrDefault(chartSettings.Ticker, () => new ObservableCollection<IAnnotationSettings>());
            for (int i=0;i<collection.Count;i++)
            {
                uiResolver.OnAnnotationAdded(panel, collection[i], i, chartSettings.Ticker);
            }

            PropertyChangedEventHandler panelPropertyChanged = (sender, e) => uiResolver.OnPanelChanged((PanelSettings)sender, e.PropertyName);
            panel.Settings.PropertyChanged += panelPropertyChanged;
            AnnotationSubscription(panel);

            // Register subscription
            string ticker = chartSettings.Ticker;
            // The panel's unsubscriber is replaced by one that first runs the earlier unsubscriber
            // and then drops this property handler and annotation subscription.
            Action previousUnsubscriber = panelUnsubscribers[panel.Settings];
            // The indexer above throws if the panel has no unsubscriber yet. Each call wraps the
            // previous delegate, so after two ticker changes three layers run; the inner layer
            // already removes the key, and the outer Remove then returns false without error.
            panelUnsubscribers[panel.Settings] = () =>
            {
                previousUnsubscriber();
                panel.Settings.PropertyChanged -= panelPropertyChanged;
                AnnotationRemoval(panel, ticker);
                panelUnsubscribers.Remove(panel.Settings);
            };
        }

        /// <summary>
        /// Replaces the lazy creators instead of computing the lists, so each list is rebuilt on
        /// its first read after a change; the new ticker counter reads the new OHLC creator.
        /// </summary>
        private void UpdateAvailableSources()
        {
            //Update lazy
            lazyAvailableOhlcSources = new LazyCreator<List<SeriesSettingsTitleViewModel>>(GetOhlcSeriesSettings);
            lazyAvailableSingleSources = new LazyCreator<List<SeriesSettingsTitleViewModel>>(GetSingleSeriesSettings);
            lazyTickerCount = new LazyCreator<int>(() => {
                return lazyAvailableOhlcSources.Component.Select(s => s.Ticker).Distinct().Count();
            });

            RaiseAvailableSourcesChanged();
        }

        /// <summary>
        /// Only Bars series qualify, in panel order and then series order within each panel.
        /// </summary>
        public List<SeriesSettingsTitleViewModel> GetOhlcSeriesSettings()
        {
            return Panels.SelectMany(p => p.Series)
                .Where(s => s.SettingsType == SeriesSettingsType.Bars)
                .Select(s => SeriesSettingsTitleViewModel.GetInstance(s.Settings, this))
                .ToList();
        }

        /// <summary>
        /// Bars and volume series are grouped by ticker in order of first appearance, and a group
        /// containing a main series is moved to the front; the stable OrderBy keeps the other
        /// groups in place. Within a group items are ordered by SettingsType and expanded into
        /// their single series entries. Indicators follow, and Union drops duplicates. For example,
        /// ticker B then main ticker A gives A's entries, B's entries, then indicators.
        /// </summary>
        public List<SeriesSettingsTitleViewModel> GetSingleSeriesSettings()
        {
            var vs = Panels.SelectMany(p => p.Series).ToList();
            var allSeries = vs.Where(b => b.SettingsType == SeriesSettingsType.Bars || b.SettingsType == SeriesSettingsType.Volumes)
                .GroupBy(b => b.Ticker)
                .OrderBy(g => g.Any(b => b.Settings.IsMain) ? 0 : 1)
                .SelectMany(g => g.OrderBy(b => b.SettingsType).SelectMany(b => b.GetSingleSeriesSettings()));
            var indicators = vs.Where(b => b.SettingsType == SeriesSettingsType.Indicator)
                .Select(b => SeriesSettingsTitleViewModel.GetInstance(b.Settings, this));
            return allSeries.Union(indicators).ToList();
        }

        /// <summary>
        /// Maps the annotation to its panel under the ticker, inserts a wrapper at the callback
        /// index, subscribes to its property changes and, when none exists yet, registers an
        /// unsubscriber for that ticker and annotation.
        /// </summary>
        void IChartStructureControlViewModelUI.OnAnnotationAdded(PanelSettingsViewModel panel, IAnnotationSettings item, int index, string ticker)
        {
            if (annotationToPanelDict.TryGetValue(ticker, out Dictionary<IAnnotationSettings, PanelSettings> dict))
            {
                dict[item] = panel.Settings;
            }
            else
            {
                annotationToPanelDict.Add(ticker, new Dictionary<IAnnotationSettings, PanelSettings> { { item, panel.Settings } });
            }

            var wrapper = AutoNotifyPropertyChangedProxyCreator.Instance.Create<AnnotationSettingsViewModel>(new object[] { item, this });
            panel.Annotations.Insert(index, wrapper);

            // Subscribe on annotation properties change
            // If it's not possible to call OnPropertyChanged on the generic annotation, then
            //     this subscription should be done in the panel view model or rather in the UI thread.
            PropertyChangedEventHandler handler = (sender, e) => uiResolver.OnAnnotationChanged(panel, (IAnnotationSettings)sender, e.PropertyName, ticker);
            item.PropertyChanged += handler;

            // Register subscription
            if (!annotationUnsubscribers.ContainsKey(ticker))
            {
                annotationUnsubscribers.Add(ticker, new Dictionary<IAnnotationSettings, Action>());
            }
            if (!annotationUnsubscribers[ticker].ContainsKey(item))
            {
                
                // The unsubscriber uses the captured ticker, so it clears the entries of the
                // ticker the annotation was added under.
                annotationUnsubscribers[ticker].Add(item, () =>
                {
                    annotationToPanelDict[ticker].Remove(item);
                    wrapper.Dispose();
                    item.PropertyChanged -= handler;
                    annotationUnsubscribers[ticker].Remove(item);
                });
            }
            SetLastAddedItem(wrapper);
        }

        /// <summary>
        /// A normal removal uses the callback index; the reset path, when it runs, unsubscribes
        /// every annotation still in the view list under the given ticker and then clears the list.
        /// </summary>
        void IChartStructureControlViewModelUI.OnAnnotationRemoved(PanelSettingsViewModel panel, IAnnotationSettings item, int oldindex, string ticker)
        {
            if (oldindex != -1)
            { //Removal from Settings Collection EventHandler
                UnsubscribeAnnotation(ticker, item);
                panel.Annotations.RemoveAt(oldindex);
            }
            else
            { //Collection Reset
                if (panel.Series.Count > 0)
                { //Collection Reset call. different time
                    foreach (var a in panel.Annotations.ToList()) { UnsubscribeAnnotation(ticker, a.Settings); }
                    panel.Annotations.Clear();
                }
            }
        }

        /// <summary>
        /// The view list follows the settings collection's move; annotation order does not affect
        /// the source lists, so there is no refresh.
        /// </summary>
        void IChartStructureControlViewModelUI.OnAnnotationMoved(PanelSettingsViewModel panel, IAnnotationSettings item, int oldindex, int newindex, string ticker)
        {
            panel.Annotations.Move(oldindex, newindex);
        }

        void IChartStructureControlViewModelUI.OnAnnotationChanged(PanelSettingsViewModel panel, IAnnotationSettings item, string propertyName, string ticker)
        {
            if (propertyName == nameof(IAnnotationSettings.IsSelected))
            {
                UpdateLastAddedItemExpandingNeeded(item);
            }
        }

        /// <summary>
        /// Raised after every rebuild of the lazy source creators.
        /// </summary>
        public event Action AvailableSourcesChanged;

        protected virtual void RaiseAvailableSourcesChanged()
        {
            var handler = AvailableSourcesChanged;
            if (handler != null) handler();
        }

        public event SeriesSettingsPropertyChangedHandler TickerChanged;
        public event SeriesSettingsPropertyChangedHandler ParentChanged;
        public event SeriesSettingsPropertyChangedHandler ParamsChanged;

        protected virtual void RaiseTickerChanged(ISeriesSettings settings)
        {
            SeriesSettingsPropertyChangedHandler handler = TickerChanged;
            if (handler != null) handler(settings);
        }

        protected virtual void RaiseParentChanged(ISeriesSettings settings)
        {
            SeriesSettingsPropertyChangedHandler handler = ParentChanged;
            if (handler != null) handler(settings);
        }

        protected virtual void RaiseParamsChanged(ISeriesSettings settings)
        {
            SeriesSettingsPropertyChangedHandler handler = ParamsChanged;
            if (handler != null) handler(settings);
        }

        /// <summary>
        /// Moves only within one panel; annotations on different panels are left in place. The
        /// index shift accounts for Move removing first: moving item 1 before item 4 gives target
        /// 3, so after removal and insertion it lands just before the old item 4; moving item 4
        /// after item 1 gives target 2.
        /// </summary>
        public void MoveAnnotationToAnnotation(AnnotationSettingsViewModel annotation, AnnotationSettingsViewModel target, bool before)
        {
            PanelSettings sourcePanel = annotationToPanelDict[chartSettings.Ticker][annotation.Settings];
            PanelSettings targetPanel = annotationToPanelDict[chartSettings.Ticker][target.Settings];

            if (sourcePanel != targetPanel)
            {
                return;
            }

            var col = sourcePanel.Annotations[chartSettings.Ticker];
            int targetIndex = col.IndexOf(target.Settings);
            int sourceIndex = col.IndexOf(annotation.Settings);
            if (before == true && targetIndex > sourceIndex)
            {
                targetIndex--;
            }
            else if (before == false && targetIndex < sourceIndex)
            {
                targetIndex++;
            }
            col.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// In one panel it reorders with the same index shift as annotations. Across panels the
        /// insert index is taken before removal, and one past the target when inserting after it;
        /// an index at the end of the list becomes Add. For example, the target at 2 in a
        /// three-series panel with before false gives 3, so the series is appended.
        /// </summary>
        public void MoveSeriesToSeries(SeriesSettingsViewModel series, SeriesSettingsViewModel target, bool before)
        {
            PanelSettings sourcePanel = seriesToPanelDict[series.Settings];
            PanelSettings targetPanel = seriesToPanelDict[target.Settings];

            if (sourcePanel == targetPanel)
            {
                int targetIndex = sourcePanel.Series.IndexOf(target.Settings);
                int sourceIndex = sourcePanel.Series.IndexOf(series.Settings);
                if (before == true && targetIndex > sourceIndex)
                {
                    targetIndex--;
                }
                else if (before == false && targetIndex < sourceIndex)
                {
                    targetIndex++;
                }
                sourcePanel.Series.Move(sourceIndex, targetIndex);
                return;
            }

            // Move series to another panel
            int index = targetPanel.Series.IndexOf(target.Settings);
            if (before == false)
            {
                ++index;
            }
            sourcePanel.Series.Remove(series.Settings);
            // The source panel is dropped once it has no series left.
            RemovePanelIfEmpty(sourcePanel);

            if (index < targetPanel.Series.Count)
            {
                targetPanel.Series.Insert(index, series.Settings);
            }
            else
            {
                targetPanel.Series.Add(series.Settings);
            }
        }

        /// <summary>
        /// Removes the series from its panel first, so it never sits in two panels at once, then
        /// appends a new panel of height 30.0 holding just that series at the end of the chart.
        /// </summary>
        public void MoveSeriesToNewPanel(SeriesSettingsViewModel series)
        {
            PanelSettings sourcePanel = seriesToPanelDict[series.Settings];
            sourcePanel.Series.Remove(series.Settings);
            RemovePanelIfEmpty(sourcePanel);

            var settings = new PanelSettings
            {
                Height = 30.0,
                Series = new ObservableCollection<ISeriesSettings> { series.Settings },
            };
            chartSettings.Panels.Add(settings);
        }

        /// <summary>
        /// Only the settings collection is changed; the view list follows through the panel
        /// collection subscription.
        /// </summary>
        private void RemovePanelIfEmpty(PanelSettings panel)
        {
            if(panel.Series.Count == 0)
                chartSettings.Panels.Remove(panel);
        }

        /// <summary>
        /// Collects every series that IsParent reports as depending on this one, asks for
        /// confirmation only when there are any, and removes nothing unless the answer is Yes. The
        /// dependents and the series itself are then removed from their panels, and emptied panels
        /// are deleted.
        /// </summary>
        void IChartSettingsManager.DeleteSeries(SeriesSettingsViewModel series)
        {
            var list = Panels.SelectMany(p => p.Series).Where(s => series.Settings.IsParent(s.Settings)).ToList();
            if (list.Count > 0)
            {
                string text = Strings.T("There are indicators dependent on {0}:\r\n{1}.\r\n\r\nDo you want to remove {0} with all dependent indicators?", series.Text, String.Join("\r\n", list.Select(x => x.Text)));
                if (WpfMessageBox.Show(ThreadPresenterService.GetCurrentThreadPresenter(), text, Strings.T("Removal"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1, null) != DialogResult.Yes)
                {
                    return;
                }
            }

            list.Add(series);
            foreach (var s in list)
            {
                // The panel is looked up per series, because dependents may sit on different
                // panels.
                var panelSettings = seriesToPanelDict[s.Settings];
                panelSettings.Series.Remove(s.Settings);
                RemovePanelIfEmpty(panelSettings);
            }
        }

        /// <summary>
        /// Removes the annotation from its panel's collection for the current ticker; the view
        /// model is updated through the annotation subscription. The ticker and annotation must
        /// both be mapped, as indexers are used.
        /// </summary>
        void IChartSettingsManager.DeleteAnnotation(AnnotationSettingsViewModel annotation)
        {
            var annotationInfo = annotationToPanelDict[chartSettings.Ticker][annotation.Settings];
            annotationInfo.Annotations[chartSettings.Ticker].Remove(annotation.Settings);
        }

        /// <summary>
        /// Uses the same index shift as the other move methods, applied to the chart's panel
        /// collection.
        /// </summary>
        public void MovePanelToPanel(PanelSettingsViewModel panel, PanelSettingsViewModel target, bool before)
        {
            int sourceIndex = chartSettings.Panels.IndexOf(panel.Settings);
            int targetIndex = chartSettings.Panels.IndexOf(target.Settings);

            if (before == true && targetIndex > sourceIndex)
            {
                targetIndex--;
            }
            else if (before == false && targetIndex < sourceIndex)
            {
                targetIndex++;
            }
            chartSettings.Panels.Move(sourceIndex, targetIndex);
        }

        /// <summary>
        /// Returns null when the annotation is not mapped; the current ticker itself must be a key,
        /// since the outer lookup uses the indexer.
        /// </summary>
        public PanelSettings GetPanelByAnnotation(AnnotationSettingsViewModel annotation)
        {
            var dict = annotationToPanelDict[chartSettings.Ticker];
            return !dict.TryGetValue(annotation.Settings, out PanelSettings panelSettings) ? null : panelSettings;
        }

        /// <summary>
        /// Builds a new read-only wrapper on each read, over the list the lazy creator builds once
        /// per update.
        /// </summary>
        ReadOnlyCollection<SeriesSettingsTitleViewModel> IChartSettingsManager.AvailableOhlcSources { get { return new ReadOnlyCollection<SeriesSettingsTitleViewModel>(lazyAvailableOhlcSources.Component); } }

        ReadOnlyCollection<SeriesSettingsTitleViewModel> IChartSettingsManager.AvailableSingleSources { get { return new ReadOnlyCollection<SeriesSettingsTitleViewModel>(lazyAvailableSingleSources.Component); } }
    }
}
