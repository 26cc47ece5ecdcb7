using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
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
    public class CancelHotkeysTests
    {
        /// <summary>
        /// The "Cancel All Bests" hotkey pressed in a level 2 window cancels the best orders of the sides that "Cancel
        /// Best Buys" and "Cancel Best Sells" cancel together, short sells included.
        /// </summary>
        [Fact]
        public void CancelAllBestsTakesTheSidesOfBestBuysAndBestSells()
        {
            Assert.Equal("Buy Sell SellShort | Buy Sell SellShort", DesktopContext.Run(typeof(CancelHotkeysTests), nameof(SidesCancelled)));
        }

        public static string SidesCancelled()
        {
            var sides = new List<Side>();
            var execution = Fake<IExecutionService>(i =>
            {
                if (i.Method.Name == nameof(IExecutionService.CancelBestActiveOrders))
                    sides.AddRange((Side[])i.Arguments[2]);
                return null;
            });
            var router = Fake<IExecutionServiceRouter>(i => execution);
            var user = Fake<ICurrentUserService>(i => false);
            var mode = Fake<ITradingModeIdentity>(i => TradingMode.Simulation);
            var level2 = new Level2WindowContext(null, () => new LinkInfo("AAPL~US", MajorMarkets.USMARKET.ToSegmentOrMarket()), null, null, "alice");
            string Run(params CancelCommand[] commands)
            {
                sides.Clear();
                foreach (var command in commands)
                    command.Execute(null, level2);
                return string.Join(" ", sides.Distinct().OrderBy(s => s));
            }
            return Run(new CancelAllBestsCommand(router, user, mode)) + " | "
                + Run(new CancelBestBuysCommand(router, user, mode), new CancelBestSellsCommand(router, user, mode));
        }
    }
}
