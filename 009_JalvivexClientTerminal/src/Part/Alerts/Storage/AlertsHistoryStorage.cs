/*
 * Keeps a capped history of triggered alerts, persisted as settings rows and mirrored in a list
 * sorted by time. The constructor loads the stored rows into the list and then subscribes to the
 * alert events provider. Each triggered alert appends a record to both the list and the settings,
 * evicting the oldest once the count exceeds 500, and raises the added and removed events.
 * Acknowledgement marks the settings row, saves, and swaps the cached record for an acknowledged
 * copy. All access to the list and settings is serialized on one lock, and events for triggered
 * alerts fire after it is released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings;
using Jalvivex.Common.Utils;
using SciChart.Core.Extensions;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage
{
    [SettingsInstallerType(typeof(AlertRulesHistoryStorageSettingsInstaller))]
    public class AlertsHistoryStorage : IAlertsHistoryStorage, IDisposable
    {
        #region Constants

        /// <summary>
        /// Upper bound on stored records. The 501st insert evicts the oldest, so the list holds at
        /// most 500 after each insert.
        /// </summary>
        private const int MaxHistoryDepth = 500;

        /// <summary>
        /// Settings key.
        /// </summary>
        private static readonly string AlertRulesHistoryStoragePersistId = "AlertRulesHistory";

        #endregion

        #region Fields

        private readonly AlertRulesHistoryStorageSettings _settings;
        private readonly IAlertEventsProvider _eventsProvider;
        private bool _disposedValue; // To detect redundant calls
        private readonly object _settingsLock = new object();
        /// <summary>
        /// Sorted by time on load and appended to on each trigger. Eviction always removes index 0.
        /// </summary>
        private readonly IList<AlertHistoryRecord> _cachedAlerts = new List<AlertHistoryRecord>();

        #endregion

        #region Constructor

        /// <summary>
        /// History is loaded before subscribing, so the first triggered alert is appended to an
        /// already filled list.
        /// </summary>
        public AlertsHistoryStorage(ISettingsManager settingsManager,
            IAlertEventsProvider eventsProvider)
        {
            _settings = (AlertRulesHistoryStorageSettings) settingsManager.GetSettings(GetType(), null, AlertRulesHistoryStoragePersistId);

            _eventsProvider = eventsProvider;

            LoadCollection();

            _eventsProvider.AlertTriggered += OnAlertTriggered;
        }

        #endregion

        #region Events

        public event Action<AlertHistoryRecord> RecordAdded;
        public event Action<AlertHistoryRecord> RecordRemoved;
        public event Action<AlertHistoryRecord> AcknowledgeChanged;

        #endregion

        #region Members

        /// <summary>
        /// Only unsubscribes from the events provider; repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposedValue)
            {
                _eventsProvider.AlertTriggered -= OnAlertTriggered;
                _disposedValue = true;
            }
        }

        /// <summary>
        /// Filters and copies under the lock, then sorts the copy outside it. The since bound is
        /// inclusive: a record timed exactly at since is kept.
        /// </summary>
        public ICollection<AlertHistoryRecord> GetHistory(DateTime? since = null)
        {
            List<AlertHistoryRecord> alerts;
            lock (_settingsLock)
            {
                var history = (IEnumerable<AlertHistoryRecord>) _cachedAlerts;
                if (since.HasValue)
                    history = history.Where(v => v.Time >= since.Value);

                alerts = history.ToList();
            }

            return alerts.OrderBy(h => h.Time).ToList();
        }

        /// <summary>
        /// The inner method takes the same lock again. Monitor locks are re-entrant, so this does
        /// not block.
        /// </summary>
        public ICollection<AlertHistoryRecord> GetUnseenHistory(DateTime? since = null)
        {
            ICollection<AlertHistoryRecord> result;
            lock (_settingsLock)
            {
                result = GetUnseenHistoryInternal(since);
            }

            return result;
        }

        /// <summary>
        /// Records have no id of their own, so a record is matched by time plus rule id in both the
        /// settings and the list. A miss in either throws ArgumentException and changes nothing.
        /// </summary>
        public void AcknowledgeAlertRecord(AlertHistoryRecord record)
        {
            lock (_settingsLock)
            {
                var settingsRow = _settings.History.FirstOrDefault(h => h.Time == record.Time && h.Id == record.AlertRule.Id);
                AlertHistoryRecord cachedRecord = null;
                var index = 0;
                for (; index < _cachedAlerts.Count; index++)
                {
                    var history = _cachedAlerts[index];
                    if (history.Time == record.Time && history.AlertRule.Id == record.AlertRule.Id)
                    {
                        cachedRecord = history;
                        break;
                    }
                }

                if (settingsRow != null && cachedRecord != null)
                {
                    settingsRow.Acknowledged = true;
                    _settings.History.Save();

                    // The cached record is replaced by an acknowledged copy rather than modified
                    // in place, and the event carries that new copy.
                    var newHistory = cachedRecord.CloneWithAcknowledged(true);
                    _cachedAlerts[index] = newHistory;

                    AcknowledgeChanged?.Invoke(newHistory);
                }
                else
                    throw new ArgumentException($"Model for history record [{record}] not found");
            }
        }

        /// <summary>
        /// Marks every stored row and saves once, then rebuilds the list from settings so the
        /// cached records carry the flag. AcknowledgeChanged then fires for every record, including
        /// ones already acknowledged, while the lock is still held.
        /// </summary>
        public void AcknowledgeAll()
        {
            lock (_settingsLock)
            {
                foreach (var row in _settings.History)
                {
                    row.Acknowledged = true;
                }

                _settings.History.Save();
                LoadCollection();

                foreach (var alertHistoryRecord in _cachedAlerts)
                {
                    AcknowledgeChanged?.Invoke(alertHistoryRecord);
                }
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Clears the list and refills it from the settings rows sorted by time. Outside the
        /// constructor, the callers hold the settings lock.
        /// </summary>
        private void LoadCollection()
        {
            _cachedAlerts.Clear();
            foreach (var item in _settings.History.Select(ToModel).OrderBy(r => r.Time))
            {
                _cachedAlerts.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds the rule from the row's own copy of the rule fields, so history shows the rule
        /// as it was when it fired. The row's Id is the rule id.
        /// </summary>
        private AlertHistoryRecord ToModel(AlertHistorySettingsRow historySettingsRow)
        {
            return new AlertHistoryRecord(historySettingsRow.Time,
                new AlertRule(historySettingsRow.Id, historySettingsRow.Symbol,
                    historySettingsRow.Trigger, historySettingsRow.Condition, historySettingsRow.TargetValue,
                    historySettingsRow.Category, historySettingsRow.NotificationType, historySettingsRow.Description
                ),
                historySettingsRow.Acknowledged);
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Events are raised after BuildHistoryRecord releases the lock. The removed event fires
        /// only when the insert evicted a record.
        /// </summary>
        private void OnAlertTriggered(object sender, AlertEventArgs args)
        {
            var result = BuildHistoryRecord(args.Time, args.AlertRule);
            RecordAdded?.Invoke(result.Item1);
            if (result.Item2 != null)
                RecordRemoved?.Invoke(result.Item2);
        }

        /// <summary>
        /// Returns the new record, paired with the evicted one or null. Example: with 500 records,
        /// a new alert makes 501, so the first record is dropped from the list and every settings
        /// row with its time and rule id is removed.
        /// </summary>
        private Tuple<AlertHistoryRecord, AlertHistoryRecord> BuildHistoryRecord(DateTime alertTime,
            AlertRule triggered)
        {
            AlertHistoryRecord removed = null;
            lock (_settingsLock)
            {
                var newHistory = new AlertHistoryRecord(alertTime, triggered, false);
                _cachedAlerts.Add(newHistory);

                _settings.History.Add(ToSettings(newHistory));
                if (_cachedAlerts.Count > MaxHistoryDepth)
                {
                    removed = _cachedAlerts.First();
                    _cachedAlerts.RemoveAt(0);
                    _settings.History.RemoveWhere(s => s.Time == removed.Time && s.Id == removed.AlertRule.Id);
                }

                return Tuple.Create(newHistory, removed);
            }
        }

        /// <summary>
        /// Copies the rule fields flat onto the row, storing Ticker as Symbol and the rule id as
        /// Id. That time-and-Id pair is what acknowledgement and eviction match on.
        /// </summary>
        private AlertHistorySettingsRow ToSettings(AlertHistoryRecord record)
        {
            var rule = record.AlertRule;
            return new AlertHistorySettingsRow
            {
                Condition = rule.Condition,
                Id = rule.Id,
                Symbol = rule.Ticker,
                Trigger = rule.Trigger,
                TargetValue = rule.TargetValue,
                Description = rule.Description,
                Category = rule.Category,
                NotificationType = rule.NotificationType,
                Time = record.Time,
                Acknowledged = record.Acknowledged
            };
        }

        /// <summary>
        /// Works like GetHistory with the same inclusive since filter, but keeps only
        /// unacknowledged records and sorts inside the lock.
        /// </summary>
        private ICollection<AlertHistoryRecord> GetUnseenHistoryInternal(DateTime? since)
        {
            lock (_settingsLock)
            {
                IEnumerable<AlertHistoryRecord> history = _cachedAlerts;
                if (since.HasValue)
                    history = history.Where(v => v.Time >= since.Value);

                var result = history
                    .Where(a => !a.Acknowledged)
                    .OrderBy(h => h.Time).ToList();

                return result;
            }
        }

        #endregion
    }
}
