/*
 * Tests alert rule storage and alert history over a SettingsManager backed by a fake storage.
 * Events stands in for the alert source and raises AlertTriggered on demand, which
 * AlertsHistoryStorage records. The tests cover add, change and remove notifications, the cap on
 * unseen history with acknowledgement, and a rule update racing a rule addition on another thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings;
using Xunit;

namespace Terminal.Tests.Positions
{
    public class AlertsStorageTests
    {
        private class Events : IAlertEventsProvider
        {
            public event EventHandler<AlertEventArgs> AlertTriggered;
            public event EventHandler<AlertEventArgs> AlertSubscriptionFailed;
            public event EventHandler<AlertEventArgs> AlertSubscriptionSucceeded;
            public void Trigger(DateTime time, AlertRule rule) => AlertTriggered?.Invoke(this, new AlertEventArgs(time, rule));
        }

        /// <summary>
        /// One settings manager is shared by the first two tests.
        /// </summary>
        private static readonly ISettingsManager Settings = new SettingsManager(AlertsServiceTests.Fake<ISettingsStorage>());

        /// <summary>
        /// Every rule from this helper fires on the ask falling below its target with a sound; only
        /// ticker and target differ.
        /// </summary>
        private static AlertRule Rule(string ticker, double target) =>
            new AlertRule(ticker, AlertTrigger.Ask, AlertCondition.Less, target, AlertCategory.Red, AlertNotificationType.Sound, null);

        [Fact]
        public void RulesAreKeptInSettingsAndAnnouncedWhenAddedChangedAndRemoved()
        {
            var storage = new AlertRulesStorage(Settings);
            var announced = new List<string>();
            storage.AlertRuleAdded += r => announced.Add("added " + r.Ticker);
            storage.AlertRuleChanged += r => announced.Add("changed " + r.TargetValue);
            storage.AlertRuleRemoved += r => announced.Add("removed " + r.Ticker);

            // AddRule returns the new rule's id, and the update reuses it so ticker and target
            // change on that same rule.
            var id = storage.AddRule(Rule("AAA~US", 10));
            storage.UpdateRule(new AlertRule(id, "BBB~US", AlertTrigger.Ask, AlertCondition.Less, 12, AlertCategory.Red, AlertNotificationType.Sound, null));
            Assert.Equal(("BBB~US", 12.0), (storage.FindAlertRule(id).Ticker, storage.FindAlertRule(id).TargetValue));
            storage.RemoveRule(id);

            // The removed notification carries the rule as last updated, so its ticker is BBB~US,
            // not AAA~US.
            Assert.Equal(new[] { "added AAA~US", "changed 12", "removed BBB~US" }, announced);
            Assert.Equal(0, storage.AlertRulesCount);
        }

        [Fact]
        public void HistoryRecordsTriggeredAlertsUnseenKeepsTheLatest500AndAcknowledges()
        {
            var events = new Events();
            var history = new AlertsHistoryStorage(Settings, events);
            var removed = new List<AlertHistoryRecord>();
            history.RecordRemoved += removed.Add;
            var start = new DateTime(2024, 1, 2);

            // The bound is inclusive: 501 triggers one second apart, one more than the 500 kept.
            for (var i = 0; i <= 500; i++)
                events.Trigger(start.AddSeconds(i), Rule("AAA~US", i));

            Assert.Equal(500, history.GetUnseenHistory().Count);
            // Of 501 records only 500 remain, so exactly one, the oldest at start, is removed.
            Assert.Equal(start, Assert.Single(removed).Time);
            // Filtering by the last trigger's time finds only that record; acknowledging it leaves
            // 499 unseen, while the full history still returns it, now acknowledged.
            var last = history.GetUnseenHistory(start.AddSeconds(500));
            history.AcknowledgeAlertRecord(Assert.Single(last));
            Assert.Equal(499, history.GetUnseenHistory().Count);
            Assert.True(Assert.Single(history.GetHistory(start.AddSeconds(500))).Acknowledged);
        }

        [Fact]
        public void UpdatingARuleWhileAnotherIsAddedDoesNotDeadlock()
        {
            AlertRulesStorage storage = null;
            var id = Guid.Empty;
            Thread updater = null;
            // Runs inside AddRule's settings lock, before the storage caches the added rule; the
            // update is started there and let reach its first blocking lock.
            var settings = new SettingsManager(AlertsServiceTests.Fake<ISettingsStorage>(i =>
            {
                if (i.Method.Name == "HookIntoSettings" && i.Arguments[0] is AlertRulesStorageSettings s)
                    s.Rules.CollectionChanged += (o, e) =>
                    {
                        // During the first AddRule id is still empty, so nothing happens; the
                        // updater check keeps this to the first later change only.
                        if (id == Guid.Empty || updater != null) return;
                        updater = new Thread(() => storage.UpdateRule(new AlertRule(id, "BBB~US", AlertTrigger.Ask, AlertCondition.Less, 12, AlertCategory.Red, AlertNotificationType.Sound, null))) { IsBackground = true };
                        updater.Start();
                        while ((updater.ThreadState & ThreadState.WaitSleepJoin) == 0) Thread.Sleep(1);
                        // After the updater blocks, it gets a short extra pause so it is waiting
                        // on a lock before the adder goes on.
                        Thread.Sleep(50);
                    };
                return null;
            }));
            storage = new AlertRulesStorage(settings);
            id = storage.AddRule(Rule("AAA~US", 10));

            // The second add runs on its own thread, so a deadlock shows as a failed Join rather
            // than a hung test run.
            var adder = new Thread(() => storage.AddRule(Rule("CCC~US", 5))) { IsBackground = true };
            adder.Start();

            Assert.True(adder.Join(5000) && updater.Join(5000));
            // Both operations must have taken effect: the first rule carries the update, and two
            // rules exist, it and CCC~US.
            Assert.Equal(("BBB~US", 2), (storage.FindAlertRule(id).Ticker, storage.AlertRulesCount));
        }
    }
}
