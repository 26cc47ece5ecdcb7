/*
 * Start waits for the user, then Follow runs once, hooks the rule provider's add, change and
 * remove events and loads every stored rule. AddRule and RemoveRule keep rulesByTicker in step
 * with three data subscriptions per ticker: the first rule on a ticker subscribes, and removing
 * the last one unsubscribes. The three data handlers all feed Evaluate, which updates each rule's
 * matched state and reports new crossings. sync guards rulesByTicker, failedAlerts and isRunning,
 * and events are raised after it is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.Service
{
    /// <summary>
    /// Follows every stored rule on the level 1 data of its ticker (quotes for bid and ask, prints
    /// for the last price) and raises AlertTriggered when the price crosses the rule's level: the
    /// condition holds where it did not on the price before (or there was none). The rule stays and
    /// fires again on the next crossing. Subscriptions start once the user has logged in and the user's data
    /// parameters, which follow the login and without which every data subscription is refused, are known.
    /// </summary>
    public class AlertsService : IAlertsService, IAlertEventsProvider, IAlertRulesInspector
    {
        /// <summary>
        /// Above this many rules the terminal follows more tickers than it can without slowing down.
        /// </summary>
        public const int MaxRulesCount = 100;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IAlertRulesProvider rulesProvider;
        private readonly IDataService dataService;
        private readonly ICurrentUserService currentUserService;
        private readonly IParametersProvider<ImmutableDataParameters> dataParametersProvider;
        private readonly ITimeService timeService;
        private readonly AlertsCountMetricSender metricSender;
        private readonly object sync = new object();
        /// <summary>
        /// Ticker to its rules by id; each rule with whether its condition held on the last price.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Guid, TrackedRule>> rulesByTicker = new Dictionary<string, Dictionary<Guid, TrackedRule>>();
        /// <summary>
        /// Holds every subscription failure since construction; Stop does not clear it.
        /// </summary>
        private readonly List<AlertEvent> failedAlerts = new List<AlertEvent>();
        /// <summary>
        /// Set once by Follow and cleared by Stop; while it is false, AddRule ignores rules.
        /// </summary>
        private bool isRunning;

        public AlertsService(IAlertRulesProvider rulesProvider, IDataService dataService, ICurrentUserService currentUserService,
            IParametersProvider<ImmutableDataParameters> dataParametersProvider, ITimeService timeService, AlertsCountMetricSender metricSender)
        {
            this.dataParametersProvider = dataParametersProvider;
            this.rulesProvider = rulesProvider;
            this.dataService = dataService;
            this.currentUserService = currentUserService;
            this.timeService = timeService;
            this.metricSender = metricSender;
        }

        public event EventHandler<AlertEventArgs> AlertTriggered;
        public event EventHandler<AlertEventArgs> AlertSubscriptionFailed;
        public event EventHandler<AlertEventArgs> AlertSubscriptionSucceeded;
        public event EventHandler<AlertEventArgs> AlertSubscriptionFailedWhenNoCharts;
        public event EventHandler TooManyRulesDetected;
        public event EventHandler NormalRulesCountConfirmed;

        /// <summary>
        /// Starts false, so a first count of 100 or less raises no event.
        /// </summary>
        public bool TooManyRules { get; private set; }

        public void Start()
        {
            // The continuation runs only if the user task completes successfully; after a failure
            // or cancellation nothing is followed.
            currentUserService.GetUserAsync().ContinueWith(t =>
            {
                // The handler is hooked before the check, so parameters that arrive after the
                // check still start following. The isRunning guard makes a second call to Follow
                // harmless.
                dataParametersProvider.ParametersChanged += OnDataParametersChanged;
                var login = currentUserService.FindLoginSync();
                // Parameters already known for this login start following at once; otherwise the
                // handler waits for them.
                if (login != null && dataParametersProvider.GetAllParameters(login).Count > 0)
                    Follow();
            }, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously);
        }

        private void OnDataParametersChanged(object sender, ParametersChangedEventArgs<ImmutableDataParameters> e)
        {
            // Logins are compared without regard to case, and changes for other logins are
            // ignored.
            if (string.Equals(e.Key.Login, currentUserService.FindLoginSync(), StringComparison.OrdinalIgnoreCase))
                Follow();
        }

        private void Follow()
        {
            // The test and the set happen together under the lock, so Start and the parameters
            // event follow only once between them.
            lock (sync)
            {
                if (isRunning)
                    return;
                isRunning = true;
            }
            dataParametersProvider.ParametersChanged -= OnDataParametersChanged;
            // Rule events are hooked before the stored rules are read so that none added in
            // between is missed. A rule seen twice is stored again under its id.
            rulesProvider.AlertRuleAdded += OnRuleAdded;
            rulesProvider.AlertRuleChanged += OnRuleChanged;
            rulesProvider.AlertRuleRemoved += OnRuleRemoved;
            foreach (var rule in rulesProvider.GetAllAlertRules())
            {
                AddRule(rule);
            }
            UpdateRulesCount();
        }

        public void Stop()
        {
            dataParametersProvider.ParametersChanged -= OnDataParametersChanged;
            rulesProvider.AlertRuleAdded -= OnRuleAdded;
            rulesProvider.AlertRuleChanged -= OnRuleChanged;
            rulesProvider.AlertRuleRemoved -= OnRuleRemoved;
            List<string> tickers;
            lock (sync)
            {
                isRunning = false;
                // Tickers are copied under the lock and unsubscribed after it, so data service
                // calls never run while sync is held.
                tickers = rulesByTicker.Keys.ToList();
                rulesByTicker.Clear();
            }
            tickers.ForEach(Unsubscribe);
        }

        /// <summary>
        /// Failures are kept for the session; the earliest one at or after the time is returned.
        /// </summary>
        public AlertEvent FindFirstFailedAlertWhenNoCharts(DateTime? searchStartTime)
        {
            lock (sync)
            {
                // A null start time matches every failure. The earliest match by Time is returned,
                // or null when there is none.
                return failedAlerts.Where(a => searchStartTime == null || a.Time >= searchStartTime).OrderBy(a => a.Time).FirstOrDefault();
            }
        }

        private void OnRuleAdded(AlertRule rule)
        {
            AddRule(rule);
            UpdateRulesCount();
        }

        /// <summary>
        /// A changed rule (possibly on another ticker) is followed afresh, as if just added.
        /// </summary>
        private void OnRuleChanged(AlertRule rule)
        {
            // Re-adding creates a TrackedRule with Matched false, so a changed rule whose
            // condition already holds fires on the next usable price.
            RemoveRule(rule.Id);
            AddRule(rule);
        }

        private void OnRuleRemoved(AlertRule rule)
        {
            RemoveRule(rule.Id);
            UpdateRulesCount();
        }

        private void AddRule(AlertRule rule)
        {
            bool isNewTicker;
            lock (sync)
            {
                if (!isRunning)
                {
                    return;
                }
                // Only the map changes under the lock; whether this ticker is new decides whether
                // subscriptions follow outside it.
                isNewTicker = !rulesByTicker.TryGetValue(rule.Ticker, out var rules);
                if (isNewTicker)
                {
                    rulesByTicker[rule.Ticker] = rules = new Dictionary<Guid, TrackedRule>();
                }
                // A rule whose id is already on this ticker is replaced, and its matched state
                // starts over.
                rules[rule.Id] = new TrackedRule(rule);
            }

            if (!isNewTicker)
            {
                Raise(AlertSubscriptionSucceeded, rule);
                return;
            }

            try
            {
                // Level 1 quotes carry bid, ask and last, bid/ask quotes carry only bid and ask,
                // and prints carry only the last price.
                dataService.SubscribeLevel1Quote(rule.Ticker, OnLevel1Quote);
                dataService.SubscribeBidAskQuote(rule.Ticker, OnBidAskQuote);
                dataService.SubscribeMarketPrint(rule.Ticker, OnMarketPrint);
                Raise(AlertSubscriptionSucceeded, rule);
            }
            catch (Exception e)
            {
                // A ticker that cannot be followed (unknown market, subscription limit) keeps its
                // rule in storage, marked as failed; it is tried again when the rule changes.
                Logger.Warn(e, "Alert rule {0} can not be followed", rule);
                lock (sync)
                {
                    // Without its entry the ticker is ignored by Evaluate, and a later AddRule for
                    // it subscribes anew.
                    rulesByTicker.Remove(rule.Ticker);
                    failedAlerts.Add(new AlertEvent(timeService.GetTimeInLocalTimeZone(), rule));
                }
                // Unsubscribe is called for all three streams, including any that were subscribed
                // before the exception.
                Unsubscribe(rule.Ticker);
                Raise(AlertSubscriptionFailed, rule);
                Raise(AlertSubscriptionFailedWhenNoCharts, rule);
            }
        }

        private void RemoveRule(Guid id)
        {
            string emptyTicker = null;
            lock (sync)
            {
                // Only the id is known, so every ticker's map is searched. A ticker left with no
                // rules is dropped and then unsubscribed outside the lock.
                foreach (var pair in rulesByTicker)
                {
                    if (pair.Value.Remove(id) && pair.Value.Count == 0)
                    {
                        emptyTicker = pair.Key;
                    }
                }
                if (emptyTicker != null)
                {
                    rulesByTicker.Remove(emptyTicker);
                }
            }
            if (emptyTicker != null)
            {
                Unsubscribe(emptyTicker);
            }
        }

        private void Unsubscribe(string ticker)
        {
            // The same method groups as in AddRule are passed, so these delegates compare equal to
            // the subscribed ones.
            dataService.UnsubscribeLevel1Quote(ticker, OnLevel1Quote);
            dataService.UnsubscribeBidAskQuote(ticker, OnBidAskQuote);
            dataService.UnsubscribeMarketPrint(ticker, OnMarketPrint);
        }

        private void UpdateRulesCount()
        {
            // The count comes from the provider rather than rulesByTicker, so rules whose
            // subscription failed still count.
            var count = rulesProvider.AlertRulesCount;
            // The metric is sent on every call, but an event is raised only when the count crosses
            // MaxRulesCount. Example: counts 100, 101, 102 and 100 raise nothing,
            // TooManyRulesDetected, nothing and NormalRulesCountConfirmed.
            metricSender.SendAlertsCountMetric(count);
            var tooMany = count > MaxRulesCount;
            if (tooMany == TooManyRules)
            {
                return;
            }
            TooManyRules = tooMany;
            (tooMany ? TooManyRulesDetected : NormalRulesCountConfirmed)?.Invoke(this, EventArgs.Empty);
        }

        private void OnLevel1Quote(object sender, Level1QuoteEventArgs e)
        {
            var quote = e.Level1Quote;
            Evaluate(quote.Symbol, quote.Quote?.Bid?.Price, quote.Quote?.Ask?.Price, quote.LastPrint?.Price);
        }

        private void OnBidAskQuote(object sender, BidAskQuoteEventArgs e)
        {
            // The null last price leaves LastPrice rules untouched by bid/ask updates, and the
            // same holds for Bid and Ask rules with prints.
            Evaluate(e.Quote.Symbol, e.Quote.Bid?.Price, e.Quote.Ask?.Price, null);
        }

        private void OnMarketPrint(object sender, MarketPrintEventArgs e)
        {
            Evaluate(e.Print.Symbol, null, null, e.Print.Price);
        }

        /// <summary>
        /// A price that is missing or zero (no quote yet) leaves a rule's state as it is.
        /// </summary>
        private void Evaluate(string ticker, double? bid, double? ask, double? last)
        {
            var triggered = new List<AlertRule>();
            lock (sync)
            {
                if (!rulesByTicker.TryGetValue(ticker, out var rules))
                {
                    return;
                }
                foreach (var tracked in rules.Values)
                {
                    // A trigger other than Bid, Ask or LastPrice gets no price, so its rule never
                    // fires.
                    var price = tracked.Rule.Trigger == AlertTrigger.Bid ? bid : tracked.Rule.Trigger == AlertTrigger.Ask ? ask
                        : tracked.Rule.Trigger == AlertTrigger.LastPrice ? last : null;
                    if (price == null || price.Value == 0 || double.IsNaN(price.Value))
                    {
                        continue;
                    }
                    var matched = Matches(price.Value, tracked.Rule.Condition, tracked.Rule.TargetValue);
                    // Only a change from false to true fires. Example, More than 100 on the last
                    // price: prints 99, 101, 102, 98 and 101 fire at the first 101 and again at
                    // the second 101.
                    if (matched && !tracked.Matched)
                    {
                        triggered.Add(tracked.Rule);
                    }
                    // The state is stored on every usable price, so a false result re-arms the
                    // rule.
                    tracked.Matched = matched;
                }
            }
            triggered.ForEach(rule => Raise(AlertTriggered, rule));
        }

        private static bool Matches(double price, AlertCondition condition, double target)
        {
            switch (condition)
            {
                case AlertCondition.More:
                    return price > target;
                case AlertCondition.Less:
                    return price < target;
                case AlertCondition.MoreOrEquals:
                    return price >= target;
                case AlertCondition.LessOrEquals:
                    return price <= target;
                default:
                    return false;
            }
        }

        private void Raise(EventHandler<AlertEventArgs> handler, AlertRule rule)
        {
            // The time is taken when the event is raised, not from the quote or print.
            handler?.Invoke(this, new AlertEventArgs(timeService.GetTimeInLocalTimeZone(), rule));
        }

        /// <summary>
        /// A fresh instance has Matched false, so a rule whose condition already holds fires on the
        /// first usable price.
        /// </summary>
        private class TrackedRule
        {
            public TrackedRule(AlertRule rule)
            {
                Rule = rule;
            }

            public AlertRule Rule { get; }

            public bool Matched { get; set; }
        }
    }
}
