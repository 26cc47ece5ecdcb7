/*
 * Checks the user list row's visibility filter and the ticker list's sort order. The test expects
 * a row to show when the lowercase filter text starts its login or its native account id, when its
 * login is in the login set if one is given, and when it has the problems asked for. Ticker items
 * are expected to sort so that each market header comes right before its own symbols.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientTerminal.Part.TickerPanel;
using Jalvivex.ClientTerminal.Part.UserListControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Xunit;

namespace Terminal.Tests.Positions
{
    public class ListsTests
    {
        [Fact]
        public void UserListShowsRowsWhoseLoginOrAccountStartWithTheFilterAndHavingTheProblemsAskedFor()
        {
            // The login and the native account id differ, so a match on each of them is shown
            // separately.
            var row = UserListRow.Create("Trader1", null, null, null, null, new NativeAccountIdParameters("NA7", "Trader1", MajorMarkets.USMARKET));

            Assert.True(row.IsVisible(null, false, false, false, "tra"));
            Assert.True(row.IsVisible(null, false, false, false, "na"));
            Assert.False(row.IsVisible(null, false, false, false, "x"));
            // A non-null login set that lacks the row's login hides the row even when the text
            // matches.
            Assert.False(row.IsVisible(new HashSet<string> { "other" }, false, false, false, "tra"));

            // The fourth flag asks for a problem. A new row has none until the CloseOnly risk
            // status is set.
            Assert.False(row.IsVisible(null, false, false, true, ""));
            row.UpdateRiskStatus(TraderRiskStatus.CloseOnly);
            Assert.True(row.IsVisible(null, false, false, true, ""));
        }

        [Fact]
        public void TickerListKeepsEachMarketsHeaderBeforeItsSymbols()
        {
            var items = new List<ITickerItemViewModel>
            {
                new TickerItemViewModel(new FinancialInstrument("BBB~US", "B")),
                new MarketItemViewModel(MajorMarkets.USUSDT),
                new TickerItemViewModel(new FinancialInstrument("CCC~USUSDT", "C")),
                new MarketItemViewModel(MajorMarkets.USMARKET),
                new TickerItemViewModel(new FinancialInstrument("AAA~US", "A")),
            };
            // The expected order is the US market header, then AAA and BBB, then the USUSDT header
            // and CCC. Headers have a null Ticker.
            items.Sort();
            Assert.Equal(new[] { null, "AAA~US", "BBB~US", null, "CCC~USUSDT" }, items.Select(i => i.Ticker));
            // Both headers have a null Ticker, so this checks that the second one is the USUSDT
            // header.
            Assert.Equal(MajorMarkets.USUSDT, items[3].Market);
        }
    }
}
