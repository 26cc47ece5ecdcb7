/*
 * Tests two market data paths with faked collaborators. A window's child link service, joined
 * under a parent link service, must reach the data service with a level 1 subscription for each
 * ticker the parent is linked to, including one from another market. The watch list's
 * filter-response handler must raise a row's new-high flag when a filter price exceeds the row's
 * high; its view model is built without a constructor and given only its ticker-to-row map.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;
using Terminal.Tests.Positions;
using Xunit;

namespace Terminal.Tests.MarketData
{
    public class MarketDataLogicTests
    {
        [Fact]
        public void ATickerTypedInANewWindowSubscribesItsQuotesAndSoDoesATickerOfAnotherMarket()
        {
            var subscribed = new List<string>();
            var dataService = AlertsServiceTests.Fake<IDataService>(i =>
            {
                // Only level 1 subscriptions are recorded, by the ticker in their first argument;
                // every other call returns null.
                if (i.Method.Name == "SubscribeLevel1Quote")
                    subscribed.Add((string)i.Arguments[0]);
                return null;
            });
            // As the link manager joins a window: a parent service for its link, the window's child service under it.
            var parent = new ParentLinkDataService(dataService);
            var window = new ChildLinkDataService();
            window.SetParent(parent);
            // The window subscribes once, before any link is set; each later SetLink is expected
            // to subscribe the new ticker on its behalf.
            window.SubscribeLevel1Quote((s, e) => { });

            // The ticker box raises the typed ticker alone.
            parent.SetLink(new PartialLinkInfo("AAPL~US"));
            // A ticker of another market replaces the first, and both subscriptions must reach the
            // data service in this order.
            parent.SetLink(new PartialLinkInfo("BTC/USD~UTEX"));

            Assert.Equal(new[] { "AAPL~US", "BTC/USD~UTEX" }, subscribed);
        }

        [Fact]
        public void AWatchedTickerLightsANewHighWhenAFilterUpdatePricesItAboveTheRowsHigh()
        {
            var row = Level1Row.Create("AAA", new SizesPricesFormatter(true), AlertsServiceTests.Fake<ITickerInfoProvider>(), null, null, null);
            // The row's high starts at 10, so the filter price of 10.5 is above it.
            row.UpdateLastPrint(new MarketPrint { Symbol = "AAA", Price = 10, High = 10, Low = 9 });
            var lit = new ManualResetEventSlim();
            // The flag is checked on every property change, and the event is set only once it
            // turns true.
            row.PropertyChanged += (s, e) => { if (row.IsMaximumUpdated) lit.Set(); };
            // the filter callback needs only the watched rows, so the view model is taken unconstructed
            var watchList = (WatchListControlViewModel)RuntimeHelpers.GetUninitializedObject(typeof(WatchListControlViewModel));
            // The key must match the filter response's Symbol, or the handler finds no row to
            // update.
            typeof(WatchListControlViewModel).GetField("tickersToRows", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(watchList, new ConcurrentDictionary<string, Level1Row> { ["AAA"] = row });

            ((IWatchListControlViewModelBg)watchList).OnFilterResponseRecieved(new FilterResponse { Symbol = "AAA",
                Values = new Dictionary<FilterParameter, decimal> { [FilterParameter.Price] = 10.5m, [FilterParameter.LOW] = 9 } });

            // The result is awaited for up to three seconds instead of being checked at once;
            // false means the row never marked a new high.
            Assert.True(lit.Wait(3000));
        }
    }
}
