using System;
using System.Collections.Concurrent;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage
{
    public partial class AlertRulesStorage
    {
        /// <summary>
        /// Files the row's rule under its ticker and its id, replacing an earlier copy, and returns it.
        /// </summary>
        private AlertRule CacheRule(AlertRuleSettingsRow item)
        {
            var rule = item.ToModel();
            lock (_cacheChangeLocker)
            {
                _cachedRulesByTickers.GetOrAdd(rule.Ticker, t => new ConcurrentDictionary<Guid, AlertRule>())[rule.Id] = rule;
                _cachedRulesByIds[rule.Id] = rule;
            }
            return rule;
        }
    }
}
