/*
 * Stores alert rules as rows in a persisted settings collection and mirrors them into an in-memory
 * cache indexed by rule id and by ticker, so reads are fast. Writes go through the settings
 * collection under a settings lock. A collection observer built in the constructor receives row
 * additions and removals; it updates the cache, hooks or unhooks each row's PropertyChanged, and
 * raises the added and removed events. Reads use only the concurrent id cache and take no lock.
 * Updates edit the row in place, re-cache it and raise one changed event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage
{
    [SettingsInstallerType(typeof(AlertRulesStorageSettingsInstaller))]
    public partial class AlertRulesStorage : IAlertRulesStorage, IAlertRulesProvider
   {
       #region Logger

       private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

       #endregion

       #region Constants

       /// <summary>
       /// Settings key.
       /// </summary>
       private const string AlertRulesStoragePersistId = "AlertRules";

       #endregion

       #region Fields

       /// <summary>
       /// Loaded once in the constructor from the settings manager under the AlertRules key. Its
       /// Rules collection is the source that both caches mirror.
       /// </summary>
       private readonly AlertRulesStorageSettings _settings;
       private readonly DelegateCollectionSubscriptionHelper<AlertRuleSettingsRow> _observer;
       /// <summary>
       /// Set only while UpdateRule copies fields onto a row. Each of those assignments can raise
       /// PropertyChanged, and this flag stops them from raising AlertRuleChanged once per field;
       /// UpdateRule raises it once afterwards.
       /// </summary>
       private bool _suppressRuleChangedNotification;

       #endregion

       #region Events

       public event Action<AlertRule> AlertRuleAdded;
       public event Action<AlertRule> AlertRuleChanged;
       public event Action<AlertRule> AlertRuleRemoved;

       #endregion

       #region Constructor
        
       /// <summary>
       /// Settings are fetched first because the observer is built over _settings.Rules. The
       /// observer is wired to the row-added and row-removed handlers, and its other callback slot
       /// is left null.
       /// </summary>
       public AlertRulesStorage(ISettingsManager settingsManager)
       {
           _settings = (AlertRulesStorageSettings)settingsManager.GetSettings(GetType(), null, AlertRulesStoragePersistId);

           _observer = new DelegateCollectionSubscriptionHelper<AlertRuleSettingsRow>(_settings.Rules,
               _settings.Rules,
               OnSettingsRowAdded,
               OnSettingsRowRemoved, null, true);
       }

       /// <summary>
       /// Caches the new row, then subscribes to its property changes so later direct edits on the
       /// row still produce AlertRuleChanged. The added event carries the rule returned from
       /// caching.
       /// </summary>
       private void OnSettingsRowAdded(AlertRuleSettingsRow item, int index)
       {
           var rule = CacheRule(item);
           item.PropertyChanged += OnRuleSettingsRowChanged;
           AlertRuleAdded?.Invoke(rule);
       }

       /// <summary>
       /// Drops the row from both caches using its current ticker and unsubscribes so the removed
       /// row stops raising change events. It then reports a model built from the row.
       /// </summary>
       private void OnSettingsRowRemoved(AlertRuleSettingsRow item, int oldIndex)
       {
           RemoveCachedRule(item.Ticker, item.Id);
           item.PropertyChanged -= OnRuleSettingsRowChanged;
           var rule = item.ToModel();
            AlertRuleRemoved?.Invoke(rule);
        }

       /// <summary>
       /// The cast holds because this handler is attached only to rows in OnSettingsRowAdded. The
       /// cache is not touched here, only the notification.
       /// </summary>
       private void OnRuleSettingsRowChanged(object sender, PropertyChangedEventArgs e)
       {
           var item = (AlertRuleSettingsRow)sender;
           var rule = item.ToModel();
           NotifyRuleChanged(rule);
        }

       private void NotifyRuleChanged(AlertRule rule)
       {
           if(_suppressRuleChangedNotification)
               return;

           AlertRuleChanged?.Invoke(rule);
        }
       #endregion

       #region Members

       /// <summary>
       /// Returns the id carried by the converted settings row. The add and the save happen
       /// together under the settings lock, so they don't interleave with other writes.
       /// </summary>
       public Guid AddRule(AlertRule rule)
       {
           var settingsRow = rule.ToSettingsRow();
           lock (_settingsLocker)
           {
               _settings.Rules.Add(settingsRow);
               _settings.Rules.Save();
            }

            return settingsRow.Id;
        }

        /// <summary>
        /// An unknown id is logged and ignored rather than thrown, and nothing is saved in that
        /// case.
        /// </summary>
        public void RemoveRule(Guid id)
        {
            lock (_settingsLocker)
            {
                var item = _settings.Rules.FirstOrDefault(r => r.Id == id);
                if (item == null)
                {
                    Logger.Error("Rule with id '{0}' not found", id);
                    return;
                }

                _settings.Rules.Remove(item);
                _settings.Rules.Save();
            }
        }

        public void ClearAll()
        {
            lock (_settingsLocker)
            {
                _settings.Rules.Clear();
            }
        }

        public void UpdateRule(AlertRule rule)
        {
            var id = rule.Id;
            // Takes the settings lock first, then the cache lock, the same order as add and remove
            // (whose observer callbacks take the cache lock inside the settings lock), so no other
            // cache change runs between the rule's removal from the cache and its re-caching.
            lock (_settingsLocker)
            {
                lock (_cacheChangeLocker)
                {
                    var item = _settings.Rules.FirstOrDefault(r => r.Id == id);
                    if (item == null)
                    {
                        Logger.Error("Rule with id '{0}' not found", id);
                        return;
                    }


                    // The rule is removed from the cache under its old ticker before Ticker is
                    // overwritten, because the ticker index is keyed by it. Example: moving a rule
                    // from ticker A to B removes it from A's bucket, and it is then re-cached from
                    // the updated row.
                    RemoveCachedRule(item.Ticker, id);
                    // The finally block resets the flag even if Save or caching throws, so later
                    // row edits are not silently muted.
                    _suppressRuleChangedNotification = true;
                    try
                    {
                        item.Category = rule.Category;
                        item.Condition = rule.Condition;
                        item.Description = rule.Description;
                        item.Ticker = rule.Ticker;
                        item.TargetValue = rule.TargetValue;
                        item.Trigger = rule.Trigger;
                        item.NotificationType = rule.NotificationType;
                        _settings.Rules.Save();

                        rule = CacheRule(item);
                    }
                    finally
                    {
                        _suppressRuleChangedNotification = false;
                    }
                }
            }

            // Raised outside both locks, once per update, with the rule returned by CacheRule.
            NotifyRuleChanged(rule);
        }

        /// <summary>
        /// Lock-free read of the concurrent id cache. During UpdateRule the rule is briefly absent
        /// from it.
        /// </summary>
        public int AlertRulesCount => _cachedRulesByIds.Count;

        public IList<AlertRule> GetAllAlertRules()
        {
            return _cachedRulesByIds.Values.ToList();
        }
        /// <summary>
        /// Returns null when the id is not cached.
        /// </summary>
        public AlertRule FindAlertRule(Guid ruleId)
        {
            _cachedRulesByIds.TryGetValue(ruleId, out var result);
            return result;
        }

        #endregion

        #region Caching

        /// <summary>
        /// The outer key is the ticker and the inner map goes from rule id to rule.
        /// RemoveCachedRule leaves an emptied ticker bucket in place.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<Guid, AlertRule>> _cachedRulesByTickers = new ConcurrentDictionary<string, ConcurrentDictionary<Guid, AlertRule>>();
        private readonly ConcurrentDictionary<Guid, AlertRule> _cachedRulesByIds = new ConcurrentDictionary<Guid, AlertRule>();
        private readonly object _settingsLocker = new object();
        /// <summary>
        /// Guards changes that span both cache dictionaries, so the two stay consistent with each
        /// other.
        /// </summary>
        private readonly object _cacheChangeLocker = new object();

        /// <summary>
        /// Removes the id from its ticker bucket and from the id map. A missing ticker bucket is
        /// logged and skips both removals. A missing id in either map is logged, and the other
        /// removal still runs.
        /// </summary>
        private void RemoveCachedRule(string ticker, Guid id)
        {
            lock (_cacheChangeLocker)
            {
                if (!_cachedRulesByTickers.TryGetValue(ticker, out var idToAlerts))
                {
                    Logger.Error("Attempt to remove rule '{0}' with not cached ticker '{1}'", id, ticker);
                    return;
                }


                if (!idToAlerts.TryRemove(id, out _))
                {
                    Logger.Error("Attempt to remove not cached rule '{0}' (ticker '{1}') from cache", id, ticker);
                }
                if (!_cachedRulesByIds.TryRemove(id, out _))
                {
                    Logger.Error("Attempt to remove not cached rule '{0}' from cache", id);
                }
            }
        }

        #endregion
    }
}
