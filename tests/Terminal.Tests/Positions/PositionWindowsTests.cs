/*
 * Tests the position windows and the alert editors beside them. The cover positions presenter, the
 * positions table and the linkable execution query service run against collaborators made with
 * Fake, and the first two tests run their bodies through DesktopContext.Run, whose string array
 * result is compared. The alert tests build a rule from a new rule row and from the chart's alert
 * creator, store it in AlertRulesStorage and read back what was stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Castle.DynamicProxy;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.Alerts.View.Rules;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Alerts.Modifier;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.CoverPositionsPanel;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using Terminal.Tests.Shell;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Positions
{
    public class PositionWindowsTests
    {
        /// <summary>
        /// One segment id is shared by every position and key in these tests.
        /// </summary>
        private static readonly Guid Segment = new Guid("00000000-0000-0000-0000-000000000001");

        [Fact]
        public void CoverSelectedCoversEachSelectedPositionAndAManagerGetsNoBulkCoverButtons()
        {
            // the panel's message box of refusals names Windows Forms types, so the body runs where they load
            Assert.Equal(new[] { $"CoverPositionForTicker t1 {Segment} AAA~US", $"CoverPositionForTicker t2 {Segment} BBB~US", "True False" },
                (string[])DesktopContext.Run(typeof(PositionWindowsTests), nameof(CoverSelectedForAManager)));
        }

        public static string[] CoverSelectedForAManager()
        {
            var calls = new List<string>();
            // Each command service call is logged as its method name followed by its arguments
            // joined by spaces.
            var commands = Fake<IExecutionCommandService>(i => { calls.Add(i.Method.Name + " " + string.Join(" ", i.Arguments)); return null; });
            var viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<CoverPositionPanelViewModel>();
            // the rows selected in the table, as the positions view passes them on
            var selected = new List<PositionKey> { new PositionKey("t1", Segment, "AAA~US"), new PositionKey("t2", Segment, "BBB~US") };
            // The current-user fake answers true, the manager case in the test's name; the
            // selection is read through the lambda each time it is needed.
            var presenter = new CoverPositionsPanelPresenter(Fake<ICoverPositionsPanelView>(i => viewModel), Fake<ICurrentUserService>(i => true), commands, () => selected, null);
            presenter.ApplySettings((CoverPositionsPanelSettings)new CoverPositionsPanelSettingsBackend { PersistId = "Cover" }.WrapBackend());
            // Calls made while applying settings are dropped, so only those from the cover command
            // remain.
            calls.Clear();

            viewModel.CoverSelectedPositions.Execute(null);
            // The visibility of the two buttons is appended last, and "True False" is expected:
            // cover-selected shown, cover-all hidden.
            calls.Add(viewModel.IsCoverSelectedButtonVisible + " " + viewModel.IsCoverAllButtonVisible);
            return calls.ToArray();
        }

        [Fact]
        public void APositionOpenedWhileTheTableLoadsItsPositionsGetsARow()
        {
            Assert.Equal(new[] { "AAA~US" }, (string[])DesktopContext.Run(typeof(PositionWindowsTests), nameof(RowsAfterAChangeDuringTheLoad)));
        }

        public static string[] RowsAfterAChangeDuringTheLoad()
        {
            // the table's view model makes a WPF collection view when constructed: it is taken unconstructed, and its
            // background and UI calls run at once on the test's thread
            var table = (PositionsControlWpfViewModel)RuntimeHelpers.GetUninitializedObject(new ProxyGenerator().ProxyBuilder.CreateClassProxyType(typeof(PositionsControlWpfViewModel), Type.EmptyTypes, ProxyGenerationOptions.Default));
            var rows = new ObservableCollection<PositionRow>();
            // Both resolvers point at the proxy itself, and positions is the collection the
            // resulting rows are read from.
            foreach (var (field, value) in new (string, object)[] { ("uiResolver", table), ("backgroundResolver", table), ("positions", rows),
                ("rowsDictionary", new Dictionary<UserIdSegmentIdAndSymbol, PositionRow>()) })
                typeof(PositionsControlWpfViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(table, value);
            EventHandler<PositionChangedEventArgs> changed = null;
            // The unrealized values for the position that opens during the load.
            var unrealized = PositionUnrealized.Create("t1", "AAA~US", Segment, new PositionUnrealizedValues(10, 0, 0, 0, 0, 0), 0, 0);
            // a position opens while the existing ones (none) are read
            var query = Fake<ILinkableExecutionQueryService>(i => i.Method.Name == "add_PositionChanged" ? changed = (EventHandler<PositionChangedEventArgs>)i.Arguments[0]
                : i.Method.Name != "GetPositions" ? null
                : new Func<object>(() => { changed?.Invoke(null, new PositionChangedEventArgs(new Position { TraderId = "t1", SegmentId = Segment, Symbol = "AAA~US", Qnty = 100 }, unrealized)); return new List<IReadonlyPosition>(); })());
            var parameters = new ImmutableTradingParameters("t1", "1", "es1", Segment, 0, 0, 0, 0, 0, 0, 0, RiskManagementStyle.Intraday, 0, false, 0);
            // ApplyServices starts the load and so the read above; the native-account fake answers
            // true and the server-name fake false.
            table.ApplyServices(Fake<ILevel1PushProvider>(), query, PositionsTableMode.AllPositions, Fake<IResetExecutionService>(), Fake<IParametersProvider<ImmutableTradingParameters>>(i => parameters),
                Fake<ICurrentUserService>(), Fake<INativeAccountIdProvider>(i => true), Fake<ITickerInfoProvider>(),
                new ExecutionWarmUpService(null, Fake<IExecutionServerNameProvider>(i => false), Fake<IServersMultiplexor>(), null));
            // The read list was empty, so a row here can only have come from the change raised
            // during the load.
            return rows.Select(r => r.Ticker).ToArray();
        }

        [Fact]
        public void AManagerLinkedToOneTraderGetsOnlyThatTradersPositions()
        {
            var positions = new Dictionary<string, IReadonlyPosition> { { "alice", Fake<IReadonlyPosition>() }, { "bob", Fake<IReadonlyPosition>() } };
            var states = new List<IClientTraderState>();
            foreach (var login in positions.Keys)
            {
                var key = new SegmentMarketAndLogin(Segment, MajorMarkets.USMARKET, login);
                // Each state answers its login as name, its key and its one position; every other
                // property is null.
                states.Add(Fake<IClientTraderState>(i => i.Method.Name == "get_TraderName" ? login
                    : i.Method.Name == "get_SegmentMarketAndLogin" ? key
                    : i.Method.Name == "get_Positions" ? new[] { positions[login] } : (object)null));
            }
            // The registry lists both logins as contained users and returns both states from
            // GetAll.
            var registry = Fake<IGenericTraderStateRegistry<IClientTraderState>>(i => i.Method.Name == "get_ContainedUsers" ? positions.Keys
                : i.Method.Name == "GetAll" ? states : (object)null);
            var service = new LinkableExecutionQueryService(Fake<ICurrentUserService>(i => true), Fake<IExecutionServiceRouter>(), registry);

            // With the current user a manager, linking to bob must narrow the query to his state.
            service.Link = "bob";

            // Single also proves alice's position is left out.
            Assert.Same(positions["bob"], Assert.Single(service.GetPositions()));
        }

        [Fact]
        public void ANewRuleRowIsSavedOnlyWithATargetAndANotificationAndComesBackAsTheStoredRule()
        {
            var storage = new AlertRulesStorage(new SettingsManager(Fake<ISettingsStorage>()));
            AlertRule added = null;
            storage.AlertRuleAdded += r => added = r;
            var row = AlertRuleRow.CreateRowForNewlyCreatedRule();
            // A new row has no target yet, so it cannot be saved.
            Assert.False(row.CanSave);
            row.TargetValue = 150;
            row.MessageBoxEnabled = false;
            row.SoundEnabled = false;
            // A target alone is not enough: with both notifications off the row still cannot be
            // saved.
            Assert.False(row.CanSave);
            row.SoundEnabled = true;

            // The stored rule is taken from the added event and turned back into a row to compare.
            storage.AddRule(row.ToRule());
            var stored = AlertRuleRow.CreateRowForExistingRule(added);
            // Ticker AAPL~US and trigger Bid are never set by the test, so they are the new row's
            // defaults carried through storage.
            Assert.Equal(("AAPL~US", AlertTrigger.Bid, 150.0, AlertNotificationType.Sound), (stored.Ticker, stored.Trigger, stored.TargetValue.Value, added.NotificationType));
            // The id of the stored rule survives the round trip from rule to row and back.
            Assert.Equal(added.Id, stored.ToRule().Id);
        }

        [Fact]
        public void AChartAlertBelowTheLastPriceIsStoredAsARedRuleForTheLastPriceFallingToIt()
        {
            var storage = new AlertRulesStorage(new SettingsManager(Fake<ISettingsStorage>()));
            // IsBlue false is expected to give a red rule; with 9.5 as target the rule must fire
            // when the last price falls to 9.5 or below.
            var creator = new AlertsChartCreatorViewModel(null, storage) { Ticker = "AAA~US", TriggeredValue = 9.5, IsBlue = false };
            creator.CreateCommand.Execute(null);
            var rule = Assert.Single(storage.GetAllAlertRules());
            Assert.Equal((AlertTrigger.LastPrice, AlertCondition.LessOrEquals, 9.5, AlertCategory.Red), (rule.Trigger, rule.Condition, rule.TargetValue, rule.Category));
        }
    }
}
