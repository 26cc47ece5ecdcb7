/*
 * Turns a two-level snapshot into bid and ask rows at a lot size of 100 and checks their prices,
 * sizes, time and level index. A second test checks that Reset clears a Level1Row's net change.
 */
using System;
using System.Linq;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;

namespace Terminal.Tests.MarketData
{
    public class BookRowsTests
    {
        [Fact]
        public void SnapshotSidesBecomeRowsInLotsKeepingTheirLevel()
        {
            var top = TimeSpan.FromHours(10);
            var snapshot = new L2QuoteSnapShot
            {
                Quote = new[]
                {
                    new L2QuoteLine { Bid = new PriceSizeTime { Price = 12.5, Size = 250, Time = top }, Ask = new PriceSizeTime { Price = 13, Size = 100, Time = top } },
                    new L2QuoteLine { Bid = new PriceSizeTime { Price = 12, Size = 300 }, Ask = new PriceSizeTime { Price = 0, Size = 0 } },
                }
            };

            // With lot size 100, the deeper bid's 12 becomes a LotPrice of 1200 and 300 becomes 3
            // lots; the top bid's 250 shows as 2.
            var rows = new FeedTableRows(snapshot, 100);

            var deeperBid = rows.Bids.Last();
            // Index is the level in the snapshot, so the second line is 1.
            Assert.Equal(1, deeperBid.Index);
            Assert.Equal(1200, deeperBid.LotPrice);
            Assert.Equal(3, deeperBid.SizeInLots);
            // The deeper bid has no time of its own, yet its row shows the top line's 10:00, as a
            // DateTime with the same ticks.
            Assert.Equal(new DateTime(top.Ticks), deeperBid.Time);
            Assert.Equal(2, rows.Bids.First().SizeInLots);
            // The second line's ask has price 0 and size 0, and no ask row is made for it.
            Assert.Single(rows.Asks);
        }

        [Fact]
        public void ResetLevel1RowShowsNoNetChange()
        {
            var row = Level1Row.Create(new SizesPricesFormatter(true), Positions.AlertsServiceTests.Fake<ITickerInfoProvider>(), null, null, null);
            row.UpdateLevel1Quote(new Level1Quote { PreviousClose = 50, LastPrint = new MarketPrint { Price = 49 } });
            // Last print 49 against a previous close of 50 gives -1.
            Assert.Equal(-1, row.NetSharesChange);

            row.Reset();
            Assert.Equal(0, row.NetSharesChange);
        }
    }
}
