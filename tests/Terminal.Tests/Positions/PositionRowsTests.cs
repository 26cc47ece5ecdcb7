/*
 * Checks the position row and the totals row. The position row takes side, quantities, realized
 * gross and fees from a Position. It takes unrealized, gross, net and related figures from a
 * PositionUnrealized, and it raises PropertyChanged for its formatted columns. Reset flattens it.
 * The totals row collects AddData calls between StartUpdate and EndUpdate, summing quantities over
 * all currencies and money per currency. Each StartUpdate drops the previous cycle.
 */
using System;
using System.Linq;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using Xunit;

namespace Terminal.Tests.Positions
{
    public class PositionRowsTests
    {
        [Fact]
        public void PositionRowShowsTheRealizedPartOfItsPositionAndTheUnrealizedPartOfItsQuotes()
        {
            var row = PositionRow.Create("AAA~US", "t1", "Aaa Inc", Guid.NewGuid(), new SizesPricesFormatter(true), "es1", "N1", MajorMarkets.USMARKET);
            var changes = new System.Collections.Generic.List<string>();
            row.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            row.SetRealizedData(new Position { Symbol = "AAA~US", Qnty = 100, TotalQty = 300, RealizedGross = 50, Fees = 2, UsedBuyingPower = 1000 });
            // From the second value on, the six values match Unreal, Gross, Net, GrossInTicks and
            // LossFromTop, and the last argument, 40, becomes Best.
            row.SetUnrealizedData(PositionUnrealized.Create("t1", "AAA~US", row.SegmentId,
                new PositionUnrealizedValues(10.3, 30, 80, 78, 3, -5), 1000, 40));

            Assert.Equal((PositionSide.Long, 100L, 300L, 50.0, 2.0), (row.PosSide, row.Qnty, row.TotalQnty, row.RealizedGross, row.Fees));
            Assert.Equal((30.0, 80.0, 78.0, 3.0, -5.0, 40.0), (row.Unreal, row.Gross, row.Net, row.GrossInTicks, row.LossFromTop, row.Best));
            // The formatted quantity column is notified by name, not only Qnty.
            Assert.Contains("FormattableQnty", changes);

            row.Reset();
            // Reset clears both parts: the realized gross and the net from the unrealized data
            // both go back to zero.
            Assert.Equal((PositionSide.Flat, 0L, 0.0, 0.0), (row.PosSide, row.Qnty, row.RealizedGross, row.Net));
        }

        [Fact]
        public void TotalsRowSumsEachCurrencyApartAndStartsAgainEachCycle()
        {
            var totals = TotalPositionRow.Create(new SizesPricesFormatter(false));
            totals.StartUpdate();
            totals.AddData(Currencies.USD, 100, 10, 5, 15, 1, 14, 0, 0, 100, 1000, 2);
            totals.AddData(Currencies.USD, -50, -4, 1, -3, 1, -4, 0, 0, 50, 500, -1);
            totals.AddData(Currencies.USDT, 7, 1, 0, 1, 0, 1, 0, 0, 7, 70, 1);
            totals.EndUpdate();

            // Traced sums: Qnty is 100 - 50 + 7 = 57 across both currencies, and TotalQnty is 100
            // + 50 + 7 = 157. USD Unreal is 10 - 4 = 6 and USD Net is 14 - 4 = 10, while USDT
            // keeps its own Net of 1.
            Assert.Equal(57, totals.Qnty);
            Assert.Equal(157, totals.TotalQnty);
            Assert.Equal(6, totals.Unreal[Currencies.USD]);
            Assert.Equal(10, totals.Net[Currencies.USD]);
            Assert.Equal(1, totals.Net[Currencies.USDT]);

            totals.StartUpdate();
            totals.AddData(Currencies.USDT, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
            // After a new StartUpdate the USD entry is already gone, before any EndUpdate, and
            // Qnty counts only this cycle.
            Assert.Equal(new[] { Currencies.USDT }, totals.Net.Keys.ToArray());
            Assert.Equal(1, totals.Qnty);
        }
    }
}
