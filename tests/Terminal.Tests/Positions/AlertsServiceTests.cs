/*
 * Drives the alerts service with a rules provider and a data-parameters provider written here, and
 * with Castle DynamicProxy fakes for its other services. Start builds and starts the service. The
 * data-service fake records each subscription handler the service passes it, keyed by method name,
 * and the service's three events are turned into strings in events. The tests then push quotes
 * into the recorded handlers and compare the strings. xUnit makes a new instance for each test, so
 * rules, parameters, handlers and events start fresh each time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Xunit;

namespace Terminal.Tests.Positions
{
    public class AlertsServiceTests
    {
        /// <summary>
        /// Interceptor for a proxy with no target. Every call, whatever its member, returns what
        /// Answer gives for that invocation, so one lambda answers a whole interface by branching
        /// on i.Method.Name.
        /// </summary>
        private class Calls : IInterceptor
        {
            public readonly Func<IInvocation, object> Answer;
            public Calls(Func<IInvocation, object> answer) => Answer = answer;
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = Answer(invocation);
        }

        /// <summary>
        /// Shared with the other test classes through static imports. Without an answer, every
        /// member of the fake returns null.
        /// </summary>
        internal static T Fake<T>(Func<IInvocation, object> answer = null) where T : class =>
            new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Calls(answer ?? (i => null)));

        /// <summary>
        /// Tests fill List directly before Start, so those rules are there as stored rules. Add
        /// also raises AlertRuleAdded, which is how a rule arrives while the service runs. The
        /// changed and removed events are never raised.
        /// </summary>
        private class Rules : IAlertRulesProvider
        {
            public readonly List<AlertRule> List = new List<AlertRule>();
            public int AlertRulesCount => List.Count;
            public event Action<AlertRule> AlertRuleAdded;
            public event Action<AlertRule> AlertRuleChanged;
            public event Action<AlertRule> AlertRuleRemoved;
            public IList<AlertRule> GetAllAlertRules() => List;
            public AlertRule FindAlertRule(Guid ruleId) => List.Find(r => r.Id == ruleId);
            public void Add(AlertRule rule) { List.Add(rule); AlertRuleAdded?.Invoke(rule); }
        }

        /// <summary>
        /// FindParameters always answers null, and GetAllParameters returns the same list for any
        /// login. Arrive raises ParametersChanged for a login, with the other arguments left at
        /// Guid.Empty, default and null.
        /// </summary>
        private class DataParameters : IParametersProvider<ImmutableDataParameters>
        {
            public readonly List<ImmutableDataParameters> List = new List<ImmutableDataParameters>();
            public event EventHandler<ParametersChangedEventArgs<ImmutableDataParameters>> ParametersChanged;
            public ImmutableDataParameters FindParameters(string login, Guid segmentId) => null;
            public List<ImmutableDataParameters> GetAllParameters(string login) => List;
            public void Arrive(string login) => ParametersChanged?.Invoke(this, new ParametersChangedEventArgs<ImmutableDataParameters>(Guid.Empty, default, login, null));
        }

        private readonly Rules rules = new Rules();
        /// <summary>
        /// The one null entry keeps GetAllParameters non-empty. The first and third tests rely on
        /// this to get subscriptions without calling Arrive, and the second test clears it to show
        /// that rules wait.
        /// </summary>
        private readonly DataParameters parameters = new DataParameters { List = { null } };
        /// <summary>
        /// Keyed by the data service's method name. A second subscription through the same method
        /// replaces the earlier handler.
        /// </summary>
        private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();
        private readonly List<string> events = new List<string>();
        /// <summary>
        /// The data service refuses subscriptions to this ticker. Left null, no ticker matches and
        /// none is refused.
        /// </summary>
        private string refused;

        private AlertsService Start()
        {
            var dataService = Fake<IDataService>(i =>
            {
                // The first argument is the ticker being subscribed. A refused ticker throws
                // before its handler is recorded.
                if (i.Method.Name.StartsWith("Subscribe") && (string)i.Arguments[0] == refused)
                    throw new DataSubscriptionError("limit");
                if (i.Method.Name.StartsWith("Subscribe"))
                    handlers[i.Method.Name] = (Delegate)i.Arguments[1];
                return null;
            });
            // FindLoginSync answers the current login. Every other member gets a completed task
            // holding no user info.
            var user = Fake<ICurrentUserService>(i => i.Method.Name == "FindLoginSync" ? "alice" : Task.FromResult<ImmutableUserInfo>(null));
            // Every ITimeService member returns the same fixed time.
            var time = Fake<ITimeService>(i => new DateTime(2024, 1, 2, 10, 0, 0));
            var service = new AlertsService(rules, dataService, user, parameters, time, new AlertsCountMetricSender(Fake<IMetricsSender>()));
            service.AlertTriggered += (s, e) => events.Add("triggered " + e.AlertRule.Description);
            service.AlertSubscriptionFailed += (s, e) => events.Add("failed " + e.AlertRule.Description);
            service.TooManyRulesDetected += (s, e) => events.Add("too many");
            // The handlers are attached before Start, so events raised during Start are recorded
            // too.
            service.Start();
            return service;
        }

        private static AlertRule Rule(string ticker, AlertTrigger trigger, AlertCondition condition, double target, string name) =>
            new AlertRule(ticker, trigger, condition, target, AlertCategory.Blue, AlertNotificationType.MessageBox, name);

        /// <summary>
        /// Calls the recorded bid-ask handler with the ask 0.1 above the bid. If the service never
        /// subscribed, the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private void Bid(double price) =>
            ((EventHandler<BidAskQuoteEventArgs>)handlers["SubscribeBidAskQuote"])(null, new BidAskQuoteEventArgs(
                new BidAskQuote { Symbol = "AAA~US", Bid = new PriceSizeTime { Price = price }, Ask = new PriceSizeTime { Price = price + 0.1 } }, default));

        [Fact]
        public void RuleFiresWhenALevel1QuoteCrossesItsLevelAndOnceMoreAfterItFallsBack()
        {
            rules.List.Add(Rule("AAA~US", AlertTrigger.Bid, AlertCondition.MoreOrEquals, 10, "bid"));
            // The second rule watches the last price and must stay silent through the whole test.
            rules.List.Add(Rule("AAA~US", AlertTrigger.LastPrice, AlertCondition.Less, 5, "last"));
            Start();

            ((EventHandler<Level1QuoteEventArgs>)handlers["SubscribeLevel1Quote"])(null, new Level1QuoteEventArgs(new Level1Quote
            {
                Quote = new BidAskQuote { Symbol = "AAA~US", Bid = new PriceSizeTime { Price = 9.9 }, Ask = new PriceSizeTime { Price = 10 } },
                LastPrint = new MarketPrint { Symbol = "AAA~US", Price = 9.95 }
            }));
            // The bid of 9.9 is below the level of 10, and the last price of 9.95 is not below 5,
            // so neither rule fires.
            Assert.Empty(events);

            Bid(10);
            Bid(10.5);
            Bid(9.5);
            Bid(10.2);
            // Traced: 10 reaches the level and fires, 10.5 stays above without firing again, 9.5
            // falls back below, and 10.2 crosses again and fires. That gives two triggers.
            Assert.Equal(new[] { "triggered bid", "triggered bid" }, events);
        }

        [Fact]
        public void StoredRulesAreFollowedOnceTheUsersDataParametersArrive()
        {
            // With no data parameters at Start, the stored rule must not be followed yet.
            parameters.List.Clear();
            rules.List.Add(Rule("AAA~US", AlertTrigger.Bid, AlertCondition.MoreOrEquals, 10, "bid"));
            Start();
            parameters.Arrive("bob");
            // Parameters arriving for another login subscribe nothing.
            Assert.Empty(handlers);

            // This login differs from the current user's only in case, and the test expects it to
            // count as the same user.
            parameters.Arrive("ALICE");
            Bid(10);
            Assert.Equal(new[] { "triggered bid" }, events);
        }

        [Fact]
        public void RuleOnATickerThatCannotBeFollowedIsReportedFailedAndTooManyRulesAreDetected()
        {
            refused = "BAD~US";
            // Exactly MaxRulesCount rules, which the test expects not to count as too many.
            for (var i = 0; i < AlertsService.MaxRulesCount; i++)
                rules.List.Add(Rule("AAA~US", AlertTrigger.Ask, AlertCondition.More, 10 + i, "r" + i));
            var service = Start();
            Assert.False(service.TooManyRules);

            // One rule past the maximum, added through the event. The refused ticker is reported
            // first, then the excess.
            rules.Add(Rule("BAD~US", AlertTrigger.Ask, AlertCondition.More, 1, "bad"));
            Assert.Equal(new[] { "failed bad", "too many" }, events);
            Assert.True(service.TooManyRules);
            // The failed rule can still be found after the excess is detected. Null is passed as
            // the argument.
            Assert.Equal("bad", service.FindFirstFailedAlertWhenNoCharts(null).AlertRule.Description);
        }
    }
}
