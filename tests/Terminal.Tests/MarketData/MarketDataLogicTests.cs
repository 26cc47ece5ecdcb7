using System.Collections.Generic;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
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
                if (i.Method.Name == "SubscribeLevel1Quote")
                    subscribed.Add((string)i.Arguments[0]);
                return null;
            });
            // As the link manager joins a window: a parent service for its link, the window's child service under it.
            var parent = new ParentLinkDataService(dataService);
            var window = new ChildLinkDataService();
            window.SetParent(parent);
            window.SubscribeLevel1Quote((s, e) => { });

            // The ticker box raises the typed ticker alone.
            parent.SetLink(new PartialLinkInfo("AAPL~US"));
            parent.SetLink(new PartialLinkInfo("BTC/USD~UTEX"));

            Assert.Equal(new[] { "AAPL~US", "BTC/USD~UTEX" }, subscribed);
        }
    }
}
