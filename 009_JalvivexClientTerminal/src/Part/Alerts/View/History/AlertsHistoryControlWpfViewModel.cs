/*
 * Abstract base for the alerts history grid. It mirrors history storage records as
 * TriggeredAlertRow items in Rows, with each added row placed at the top, and keeps them indexed
 * by alert rule Id in _rows. InitialLoad subscribes to storage events and then loads existing
 * history through the background resolver. Additions and removals reach the grid through the
 * UI-side methods, which update the dictionary and the observable collection together. Selecting a
 * row acknowledges its record, and acknowledgement events replace the record on the matching row.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
    public abstract class AlertsHistoryControlWpfViewModel :
        ThrottlingFilterableControlViewModel<TriggeredAlertRow>,
        IAlertsHistoryControlWpfViewModelUi,
        IAlertsHistoryControlWpfViewModelBg
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IAlertsHistoryControlWpfViewModelUi _uiResolver;
        private readonly IAlertsHistoryControlWpfViewModelBg _backgroundResolver;
        private readonly IDisposable _contextResolverHandle;

        /// <summary>
        /// Keyed by alert rule Id, so the grid holds at most one row per rule; AddRow logs and
        /// drops a later record of a rule that already has a row.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TriggeredAlertRow> _rows;

        /// <summary>
        /// Wraps Rows and is disposed with this view model.
        /// </summary>
        private readonly AlertsHistoryCollectionView _alertsCollectionView;

        private IAlertsTabControlSettingsFrontend _settings;
        private IAlertsHistoryStorage _historyStorage;
        private TriggeredAlertRow _selectedRow;

        public ObservableCollection<TriggeredAlertRow> Rows { get; }
        /// <summary>
        /// Setting a non-null row acknowledges its record in storage, so it needs InitialLoad to
        /// have assigned _historyStorage; clearing the selection acknowledges nothing.
        /// </summary>
        public virtual TriggeredAlertRow SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                _selectedRow = value;
                if (_selectedRow != null)
                {
                    _historyStorage.AcknowledgeAlertRecord(_selectedRow.Record);
                }
            }
        }

        public IAlertsTabControlSettingsFrontend Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Reached through _backgroundResolver from ApplySettings; the change notification lets
        /// bindings on Settings pick up the new object.
        /// </summary>
        void IAlertsHistoryControlWpfViewModelBg.ApplySettingsImpl(IAlertsTabControlSettingsFrontend newSettings)
        {
            _settings = newSettings;
            RaisePropertyChanged(nameof(Settings));
        }

        //UI-executed methods

        protected AlertsHistoryControlWpfViewModel(
            IContextCheckingInterceptor uiContextChecker, 
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            _contextResolverHandle = ContextResolutionUtil.SetupContextResolution(
                uiDispatcher, this, 
                uiContextChecker, backgroundContextChecker,
                out _uiResolver, out _backgroundResolver);
            _rows = new ConcurrentDictionary<Guid, TriggeredAlertRow>();

            Rows = new ObservableCollection<TriggeredAlertRow>();
            _alertsCollectionView = new AlertsHistoryCollectionView(Rows);
        }

        /// <summary>
        /// The class is abstract, so an instance can only come from the proxy creator, never from
        /// new.
        /// </summary>
        public static AlertsHistoryControlWpfViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<AlertsHistoryControlWpfViewModel,
                IAlertsHistoryControlWpfViewModelUi, IAlertsHistoryControlWpfViewModelBg>(uiDispatcher);
        }
        
        /// <summary>
        /// Dereferences _historyStorage, so it expects InitialLoad to have run.
        /// </summary>
        public override void Dispose()
        {
            // The storage outlives the window; left subscribed it would keep this view model and
            // call into the closed window's dispatcher on every fired alert.
            _historyStorage.RecordAdded -= OnHistoryProviderRecordAdded;
            _historyStorage.RecordRemoved -= OnHistoryProviderRecordRemoved;
            _historyStorage.AcknowledgeChanged -= OnHistoryProviderRecordAcknowledgeChanged;
            _alertsCollectionView.Dispose();
            
            _contextResolverHandle.Dispose();
            base.Dispose();
        }

        public void ApplySettings(IAlertsTabControlSettingsFrontend newsettings)
        {
            _backgroundResolver.ApplySettingsImpl(newsettings);
        }

        /// <summary>
        /// Uses the indexer, so an existing entry with the same Id is overwritten in _rows while a
        /// second item is still inserted into Rows.
        /// </summary>
        void IAlertsHistoryControlWpfViewModelUi.AddRowToGrid(TriggeredAlertRow row)
        {
            _rows[row.Id] = row;
            Rows.Insert(0, row);
        }

        void IAlertsHistoryControlWpfViewModelUi.RemoveRowFromGrid(Guid alertId)
        {
            TriggeredAlertRow row;
            // If the Id is unknown, the mismatch is logged and Rows is left untouched.
            if (!_rows.TryRemove(alertId, out row))
            {
                Logger.Error("Inconsistent state of rows in view and rows in model");
                return;
            }
            Rows.Remove(row);
        }

        //Background-executed methods

        public void InitialLoad(IAlertsHistoryStorage alertsProvider)
        {
            // Unsubscribing from the previous storage keeps its events from reaching this grid.
            // Rows already loaded are not cleared, so records of the new storage whose rule Id is
            // already present are skipped by AddRow.
            if (_historyStorage != null)
            {
                _historyStorage.RecordAdded -= OnHistoryProviderRecordAdded;
                _historyStorage.RecordRemoved -= OnHistoryProviderRecordRemoved;
                _historyStorage.AcknowledgeChanged -= OnHistoryProviderRecordAcknowledgeChanged;
            }

            _historyStorage = alertsProvider;
            // Subscribing before LoadHistory means records added while the history is being read
            // are still delivered.
            _historyStorage.RecordAdded += OnHistoryProviderRecordAdded;
            _historyStorage.RecordRemoved += OnHistoryProviderRecordRemoved;
            _historyStorage.AcknowledgeChanged += OnHistoryProviderRecordAcknowledgeChanged;

            _backgroundResolver.LoadHistory();
        }

        private void OnHistoryProviderRecordAdded(AlertHistoryRecord record)
        {
            AddRow(record);
        }

        private void OnHistoryProviderRecordRemoved(AlertHistoryRecord record)
        {
            // Removal is by rule Id, matching the key under which AddRowToGrid stored the row.
            _uiResolver.RemoveRowFromGrid(record.AlertRule.Id);
        }

        /// <summary>
        /// Runs directly on the thread that raised the event, not through a resolver;
        /// acknowledgements for rules without a row are ignored.
        /// </summary>
        private void OnHistoryProviderRecordAcknowledgeChanged(AlertHistoryRecord record)
        {
            TriggeredAlertRow row;
            if (_rows.TryGetValue(record.AlertRule.Id, out row))
            {
                row.Record = record;
            }
        }

        void IAlertsHistoryControlWpfViewModelBg.LoadHistory()
        {
            // Each stored record goes to the top as it is added, so the last record enumerated
            // ends up first in the grid.
            foreach (var record in _historyStorage.GetHistory())
            {
                AddRow(record);
            }
        }

        private void AddRow(AlertHistoryRecord record)
        {
            // _rows is filled only when AddRowToGrid runs on the UI side, so this check sees only
            // rows that have already reached the grid.
            if (_rows.ContainsKey(record.AlertRule.Id))
            {
                Logger.Error("Can't add row [{0}] that was added before", record.AlertRule);
                return;
            }

            var triggeredRow = new TriggeredAlertRow(record);

            _uiResolver.AddRowToGrid(triggeredRow);
        }

        /// <summary>
        /// The collection view over Rows, exposed for binding.
        /// </summary>
        public AlertsHistoryCollectionView HistoryView
        {
            get { return _alertsCollectionView; }
        }
    }
}
