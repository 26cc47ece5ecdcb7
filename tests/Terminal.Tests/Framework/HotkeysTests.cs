/*
 * Each test runs a static method through DesktopContext.Run and compares the string it returns, so
 * the actual checks live in those methods. They cover switching a hotkey binding off and on, the
 * sides that the best-order cancel commands pass to the execution service, and a market order
 * command sent when the level 1 quote carries no prices. The collaborators are fakes whose lambdas
 * answer calls by method name and record the arguments the tests check.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Cancel;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Terminal.Tests.Shell;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.Framework
{
    public class HotkeysTests
    {
        /// <summary>
        /// A hotkey switched off in the settings (as the hotkey windows' Enabled boxes do) no longer runs its command;
        /// switched on again, it runs: the default Alt+X of ExitApplication.
        /// </summary>
        [Fact]
        public void AHotkeyRunsAsItsSettingsSwitchIt()
        {
            Assert.Equal("0 1", DesktopContext.Run(typeof(HotkeysTests), nameof(RunsAfterSwitching)));
        }

        public static string RunsAfterSwitching()
        {
            // The hardcoded defaults hold a binding for ExitApplication, whose first bound event
            // is used as the key press.
            var settings = (HotkeyManagerSettings)new HotkeyManagerSettingsInstaller().GetHardcodedDefaults(HotkeyManager.HotkeyManagerPersistId, null);
            var manager = new HotkeyManager(Fake<ISettingsManager>(i => settings));
            int runs = 0;
            // Execute increments runs and returns true. The command claims support for every
            // context and event type, so only the binding's Enabled state can block it.
            var exit = Fake<IEventCommand>(i => i.Method.Name switch
            {
                "get_CommandId" => "ExitApplication",
                "get_Category" => new CommandCategoryInfo("Windows"),
                "Execute" => ++runs > 0,
                "SupportsContext" or "SupportsEventType" => true,
                _ => null
            });
            manager.RegisterCommandProvider(Fake<ICommandProvider>(i => new[] { exit }));
            RaisedEventHandler raise = null;
            // Keeps the handler the manager passes to its generator, so raise can fire events
            // straight into the manager; it stays null until this registration.
            manager.RegisterEventGenerator(Fake<IEventGenerator>(i => raise = (RaisedEventHandler)i.Arguments[0]));
            var binding = settings.Bindings.First(b => b.CommandId == "ExitApplication");
            var altX = binding.BoundEvents[0];

            binding.Enabled = HotkeyBindingEnabledState.Disabled;
            raise(null, new RaisedEventArgs(altX, null));
            // Expected 0 after the disabled press and 1 after re-enabling, giving 0 1.
            var whenOff = runs;
            binding.Enabled = HotkeyBindingEnabledState.Enabled;
            raise(null, new RaisedEventArgs(altX, null));
            return whenOff + " " + runs;
        }

        /// <summary>
        /// The "Cancel All Bests" hotkey pressed in a level 2 window cancels the best orders of the sides that "Cancel
        /// Best Buys" and "Cancel Best Sells" cancel together, short sells included.
        /// </summary>
        [Fact]
        public void CancelAllBestsTakesTheSidesOfBestBuysAndBestSells()
        {
            Assert.Equal("Buy Sell SellShort | Buy Sell SellShort", DesktopContext.Run(typeof(HotkeysTests), nameof(SidesCancelled)));
        }

        public static string SidesCancelled()
        {
            var sides = new List<Side>();
            // Collects the sides array passed as the third argument of CancelBestActiveOrders;
            // every call returns null.
            var execution = Fake<IExecutionService>(i =>
            {
                if (i.Method.Name == nameof(IExecutionService.CancelBestActiveOrders))
                    sides.AddRange((Side[])i.Arguments[2]);
                return null;
            });
            var router = Fake<IExecutionServiceRouter>(i => execution);
            // Every query on the user service answers false.
            var user = Fake<ICurrentUserService>(i => false);
            var mode = Fake<ITradingModeIdentity>(i => TradingMode.Simulation);
            var level2 = new Level2WindowContext(null, () => new LinkInfo("AAPL~US", MajorMarkets.USMARKET.ToSegmentOrMarket()), null, null, "alice");
            // Runs the commands against the same level 2 context and returns the distinct sides
            // sorted by enum value, so sides named by both commands appear once.
            string Run(params CancelCommand[] commands)
            {
                sides.Clear();
                foreach (var command in commands)
                    command.Execute(null, level2);
                return string.Join(" ", sides.Distinct().OrderBy(s => s));
            }
            // The single command must give the same set as the two run together.
            return Run(new CancelAllBestsCommand(router, user, mode)) + " | "
                + Run(new CancelBestBuysCommand(router, user, mode), new CancelBestSellsCommand(router, user, mode));
        }

        /// <summary>
        /// A market order hotkey with best-price sources sends its order although the ticker has no level 1 quote yet,
        /// since a market order takes no price.
        /// </summary>
        [Fact]
        public void AMarketHotkeySendsWithoutALevelOneQuote()
        {
            Assert.Equal("True Market Buy 100", DesktopContext.Run(typeof(HotkeysTests), nameof(MarketSentWithoutQuote)));
        }

        public static string MarketSentWithoutQuote()
        {
            OrderRequest sent = null;
            var execution = Fake<IExecutionService>(i =>
            {
                // Builds the request from the symbol and Guid arguments; SendOrder stores the
                // request it receives.
                if (i.Method.Name == nameof(IExecutionService.CreateOrderRequest))
                    return new OrderRequest("o1", (string)i.Arguments[0], MajorMarkets.USMARKET, (System.Guid)i.Arguments[1]);
                if (i.Method.Name == nameof(IExecutionService.SendOrder))
                    sent = (OrderRequest)i.Arguments[0];
                return null;
            });
            var level1 = Fake<Jalvivex.Risks.ILevel1Provider>(i =>
            {
                // Fills the out quote with only a lot size, no bid or ask, although the parameters
                // name BestAsk as the price source.
                i.Arguments[2] = new Level1Quote { LotSize = 1 };
                return true;
            });
            var command = new SendOrderCommand(level1, Fake<IExecutionServiceRouter>(i => execution), Fake<ICurrentUserService>(i => false),
                Fake<ITradingModeIdentity>(i => TradingMode.Simulation), new Jalvivex.ClientApi.Service.SendOrderMetricsSender(Fake<Jalvivex.ClientApi.Service.IMetricsSender>()));
            var parameters = new OrderCommandParameters
            {
                Mode = OrderCommandMode.Place,
                Side = OrderCommandSide.Buy,
                OrderType = OrderCommandType.Market,
                QuantitySource = QuantitySource.FixedQuantity,
                FixedQuantity = 100,
                DisplayQuantitySource = QuantitySource.FixedQuantity,
                FixedDisplayQuantity = 100,
                DestinationSource = DestinationSource.Fixed,
                FixedDestination = "NSDQ",
                LimitPriceSource = PriceSource.BestAsk,
                StopPriceSource = PriceSource.BestAsk
            };
            var chart = new GenericLinkContext(null, () => new LinkInfo("AAPL~US", MajorMarkets.USMARKET.ToSegmentOrMarket()));
            // Execute runs only if SupportsContext accepted the chart context; the result and the
            // sent order's type, side and quantity make up the string checked above.
            var handled = command.SupportsContext(parameters, chart) && command.Execute(parameters, chart);
            return handled + " " + sent?.OrderType + " " + sent?.Side + " " + sent?.Qty;
        }
    }
}
