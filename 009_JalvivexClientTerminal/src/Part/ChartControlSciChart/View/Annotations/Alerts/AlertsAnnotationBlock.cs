/*
 * Keeps a chart panel's alert-rule annotations in step with the alert rule provider and with the
 * chart settings. Annotations are shown only while the chart's alert annotations are visible and
 * the panel holds a main series. Update switches between Subscribe, which loads the current
 * ticker's rules and listens for rule additions, changes and removals, and Unsubscribe, which
 * drops every annotation. Each annotation view model is kept both in ItemCollection and in a
 * dictionary keyed by rule Id, and changes to that pair go through _uiResolver. When the user
 * finishes dragging an annotation, its new price is written back to the rule storage.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Block;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.PriceLine;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts
{
    /// <summary>
    /// The IAlertsAnnotationBlockUi members are implemented explicitly, so they can only be called
    /// through an interface reference such as _uiResolver.
    /// </summary>
    public class AlertsAnnotationBlock : ZIndexMaintainingAnnotationBlock, IDisposable, IAlertsAnnotationBlockBg, IAlertsAnnotationBlockUi
    {
        private readonly PanelLayerContext _context;
        private readonly IAlertRulesProvider _provider;
        private readonly IWindowManager _windowManager;
        private readonly IDispatcherProvider _uiDispatcher;
        /// <summary>
        /// Maps rule Id to its view model and holds the same view models as ItemCollection, so rule
        /// events can find an existing annotation. Dictionary.Add throws on a repeated Id, so every
        /// caller of AddAnnotation must make sure the Id is not already present.
        /// </summary>
        private readonly Dictionary<Guid, AlertAnnotationViewModel> _alertsAnnotationDictionary;
        /// <summary>
        /// Guards Subscribe and Unsubscribe, so repeated calls neither attach the provider handlers
        /// twice nor clear annotations that were never loaded.
        /// </summary>
        private bool _isSubscribed;

        private readonly IAlertRulesStorage _alertRulesStorage;

        private readonly IAlertsAnnotationBlockUi _uiResolver;
        private readonly IAlertsAnnotationBlockBg _backgroundResolver;
        private readonly IDisposable _contextResolverHandle;

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public AlertsAnnotationBlock(
            IDispatcherProvider uiDispatcher,
            PanelLayerContext context,
            IAlertRulesStorage storage,
            IAlertRulesProvider provider,
            IWindowManager windowManager,
            int zIndex
        ) : base(zIndex)
        {
            // Resolution is set up first, so _uiResolver already exists when Update below calls
            // through it.
            _contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out _uiResolver, out _backgroundResolver);

            _uiDispatcher = uiDispatcher;
            _context = context;
            _alertRulesStorage = storage;
            _provider = provider;
            _windowManager = windowManager;
            _alertsAnnotationDictionary = new Dictionary<Guid, AlertAnnotationViewModel>();

            // Update runs before the context handlers are attached, so the initial state is
            // settled once from the current settings.
            Update();

            _context.PanelSettings.Series.CollectionChanged += OnSeriesCollectionChanged;
            _context.ChartSettings.PropertyChanged += OnChartSettingsPropertyChanged;
        }

        private void Subscribe()
        {
            if (_isSubscribed)
            {
                return;
            }
            _isSubscribed = true;

            // The current rules for the ticker are loaded here, and later changes arrive through
            // the three provider events attached next.
            TickerOrSegmentUpdate();

            _provider.AlertRuleAdded += OnStorageAlertRuleAdded;
            _provider.AlertRuleChanged += OnStorageAlertRuleChanged;
            _provider.AlertRuleRemoved += OnStorageAlertRuleRemoved;
        }

        private void Unsubscribe()
        {
            if (!_isSubscribed)
            {
                return;
            }
            _isSubscribed = false;

            // Clearing also detaches each view model's PropertyChanged handler, so annotations
            // that are no longer shown cannot write dragged prices to storage.
            _uiResolver.ClearAnnotations();

            _provider.AlertRuleAdded -= OnStorageAlertRuleAdded;
            _provider.AlertRuleChanged -= OnStorageAlertRuleChanged;
            _provider.AlertRuleRemoved -= OnStorageAlertRuleRemoved;
        }

        public static AlertsAnnotationBlock Create(IDispatcherProvider uiDispatcher, PanelLayerContext context, int zIndex)
        {
            // The dictionary keys match the constructor's zIndex and context parameter names.
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<AlertsAnnotationBlock, IAlertsAnnotationBlockUi, IAlertsAnnotationBlockBg>(
                uiDispatcher,
                new Dictionary<string, object>
                {
                    { "zIndex", zIndex },
                    { "context", context }
                }
                );
        }

        public void Dispose()
        {
            // Unsubscribe does its work only while subscribed, but the two context handlers below
            // are removed in either case.
            Unsubscribe();
            _context.PanelSettings.Series.CollectionChanged -= OnSeriesCollectionChanged;
            _context.ChartSettings.PropertyChanged -= OnChartSettingsPropertyChanged;
        }
        private void TickerOrSegmentUpdate()
        {
            var ticker = _context.ChartSettings.Ticker;
            var segmentId = _context.ChartSettings.SegmentId;

            // Without both a segment and a ticker the reload is skipped, and any annotations
            // already present stay as they are.
            if (Guid.Empty == segmentId || string.IsNullOrEmpty(ticker))
            {
                return;
            }

            // Clearing first means AddAnnotation never meets an Id left over from the previous
            // ticker. Rules are then matched by ticker alone, and SegmentId only decides whether
            // the reload runs.
            _uiResolver.ClearAnnotations();

            foreach (var rule in _provider.GetAllAlertRules().Where(x => x.Ticker == ticker))
            {
                _uiResolver.AddAnnotation(rule);
            }
        }

        private void Update()
        {
            // Both conditions must hold to subscribe. For example, removing the last main series
            // from the panel unsubscribes and clears every annotation.
            if (_context.ChartSettings.IsAlertsAnnotationVisible)
            {
                if (_context.PanelSettings.Series.Any(x => x.IsMain))
                {
                    Subscribe();
                    return;
                }
            }
            Unsubscribe();
        }

        #region Subscriptions

        #region Context Subscription

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Update();
        }

        private void OnChartSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A ticker or segment change reloads rules only while annotations are shown. Otherwise
            // it does nothing here, because Unsubscribe has already cleared them.
            if (e.PropertyName == nameof(IChartSettings.Ticker) || e.PropertyName == nameof(IChartSettings.SegmentId))
            {
                if (_context.ChartSettings.IsAlertsAnnotationVisible)
                {
                    if (_context.PanelSettings.Series.Any(x => x.IsMain))
                    {
                        TickerOrSegmentUpdate();
                        return;
                    }
                }
            }

            if (e.PropertyName == nameof(IChartSettings.IsAlertsAnnotationVisible))
            {
                Update();
            }
        }
        #endregion

        #region AlertBlock Storage

        void IAlertsAnnotationBlockUi.ClearAnnotations()
        {
            // Handlers are detached before the view models are dropped, so those view models no
            // longer call back into this block.
            foreach (var viewModel in _alertsAnnotationDictionary.Values)
            {
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            _alertsAnnotationDictionary.Clear();
            ItemCollection.Clear();
        }

        void IAlertsAnnotationBlockUi.AddAnnotation(AlertRule rule)
        {
            var alertAnnotationViewModel = new AlertAnnotationViewModel(rule)
            {
                WindowManager = _windowManager
            };
            alertAnnotationViewModel.PropertyChanged += OnViewModelPropertyChanged;

            _alertsAnnotationDictionary.Add(rule.Id, alertAnnotationViewModel);
            ItemCollection.Add(alertAnnotationViewModel);
        }

        void IAlertsAnnotationBlockUi.RemoveAnnotation(AlertAnnotationViewModel viewModel)
        {
            viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            ItemCollection.Remove(viewModel);
            // The rule Id read from the model is the dictionary key. It stays the same after a
            // drag because IsDraggingChanged copies the Id into the new rule.
            _alertsAnnotationDictionary.Remove(viewModel.Model.Rule.Id);
        }

        void IAlertsAnnotationBlockUi.UpdateAnnotation(AlertAnnotationViewModel viewModel, AlertRule rule)
        {
            viewModel.Update(rule);
        }
        #endregion

        #region Storage

        private void OnStorageAlertRuleRemoved(AlertRule alertRule)
        {
            // Removal events for rules of other tickers are ignored, because no annotation on this
            // chart can belong to them.
            if (alertRule.Ticker != _context.ChartSettings.Ticker)
            {
                return;
            }

            if (_alertsAnnotationDictionary.TryGetValue(alertRule.Id, out var viewModel))
            {
                _uiResolver.RemoveAnnotation(viewModel);
            }
        }

        /// <summary>
        /// A rule whose ticker was changed leaves the chart of its old ticker and joins the chart
        /// of its new one.
        /// </summary>
        private void OnStorageAlertRuleChanged(AlertRule alertRule)
        {
            // If this chart shows a rule that now has another ticker, it is removed here. The
            // chart of the rule's new ticker does not find it in its dictionary and adds it
            // through the else branch below.
            if (alertRule.Ticker != _context.ChartSettings.Ticker)
            {
                if (_alertsAnnotationDictionary.TryGetValue(alertRule.Id, out var movedViewModel))
                {
                    _uiResolver.RemoveAnnotation(movedViewModel);
                }
                return;
            }

            if (_alertsAnnotationDictionary.TryGetValue(alertRule.Id, out var viewModel))
            {
                _uiResolver.UpdateAnnotation(viewModel, alertRule);
            }
            else
            {
                _uiResolver.AddAnnotation(alertRule);
            }
        }

        private void OnStorageAlertRuleAdded(AlertRule alertRule)
        {
            if (alertRule.Ticker != _context.ChartSettings.Ticker)
            {
                return;
            }

            // The Id check keeps Dictionary.Add in AddAnnotation from throwing when the rule is
            // already shown.
            if (!_alertsAnnotationDictionary.TryGetValue(alertRule.Id, out var _))
            {
                _uiResolver.AddAnnotation(alertRule);
            }
        }
        #endregion

        #region ViewModel

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is AlertAnnotationViewModel viewModel))
            {
                _logger.Error("ViewModel can not be null");
                return;
            }

            // Only IsDragging is handled, and every other property change is ignored.
            if (e.PropertyName == nameof(PriceLineViewModel.IsDragging))
            {
                IsDraggingChanged(viewModel);
            }
        }

        private void IsDraggingChanged(AlertAnnotationViewModel draggingViewModel)
        {
            // Only the end of a drag is written back, so positions the annotation passes through
            // during the drag never reach storage.
            if (!draggingViewModel.IsDragging)
            {
                var newPrice = draggingViewModel.GetPrice();
                var prevModel = draggingViewModel.Model.Rule;
                // The rule is rebuilt instead of changed in place: every field is copied and only
                // the price is replaced. For example, a rule at 100.0 dragged to 105.5 becomes a
                // rule with the same Id, ticker, trigger, condition, category, notification type
                // and description at 105.5.
                var nextModel = new AlertRule(prevModel.Id, prevModel.Ticker, prevModel.Trigger, prevModel.Condition, newPrice, prevModel.Category, prevModel.NotificationType, prevModel.Description);
                draggingViewModel.Model.Update(nextModel);
                _alertRulesStorage.UpdateRule(draggingViewModel.Model.Rule);
            }
        }
        #endregion

        #endregion
    }
}
