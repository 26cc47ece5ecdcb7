/*
 * Covers price and quantity handling in order entry. The replace view model turns a per-unit order
 * price into a per-lot price once a quote gives the lot size, and sends per-unit prices back.
 * SendOrderModel keeps lots and shares in step, shows prices per lot, and takes prices from a
 * level 1 quote only where none is set.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ReplaceOrderControl;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.MarketData
{
    public class OrderEntryTests
    {
        /// <summary>
        /// Shutdown only records that the view was closed.
        /// </summary>
        private class ReplaceView : IReplaceOrderControlView
        {
            public ReplaceOrderControlViewModel ViewModel { get; set; }
            public bool Closed;
            public void Shutdown() { Closed = true; }
        }

        private class Quotes : ILevel1PushProvider
        {
            public Level1QuoteHandler Handler;
            /// <summary>
            /// The handler is kept so the test can push a quote itself; a MemoryStream serves as
            /// the returned subscription.
            /// </summary>
            public IDisposable FindLevel1Quote(string ticker, Level1QuoteHandler quoteHandler) { Handler = quoteHandler; return new System.IO.MemoryStream(); }
        }

        [Fact]
        public void ReplaceSendsTheLotPriceBackPerUnit()
        {
            var view = new ReplaceView();
            var viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ReplaceOrderControlViewModel>(view);
            var calls = new List<object[]>();
            var quotes = new Quotes();
            viewModel.Initialize(Fake<IExecutionService>(i => { calls.Add(i.Arguments); return null; }),
                new Order { Id = "o1", Symbol = "ABC~UTEX", OrderType = OrderType.Limit, Price = 0.25 }, quotes);
            // Before any quote the lot size is unknown, and the 0.25 order price shows as 0.
            Assert.Equal(0, viewModel.OrderPrice);

            // A lot size of 100 turns 0.25 per unit into 25 per lot and a 0.0001 increment into
            // 0.01.
            quotes.Handler("ABC~UTEX", new Level1Quote { Quote = new BidAskQuote { Symbol = "ABC~UTEX" }, LotSize = 100, PriceIncrement = 0.0001 });
            Assert.Equal(25, viewModel.OrderPrice, 6);
            Assert.Equal(0.01, viewModel.PriceIncrement, 6);

            viewModel.OrderPrice = 30;
            viewModel.ReplaceOrderCommand.Execute(null);

            // The fake execution service records each call's arguments: first the order id, then
            // the price.
            Assert.Equal("o1", calls[0][0]);
            // 30 per lot over 100 units is sent as 0.3 per unit.
            Assert.Equal(0.3, (double)calls[0][1], 6);
            // Replacing also shuts the view down.
            Assert.True(view.Closed);
        }

        [Fact]
        public void LotsAndSharesFollowEachOther()
        {
            var model = SendOrderModel.Create(null);
            model.LotSize = 100;

            // 2.5 lots × 100 gives 250 shares; 130 shares / 100 gives 1.3 lots.
            model.LotQty = 2.5m;
            Assert.Equal(250, model.Qty);
            model.Qty = 130;
            Assert.Equal(1.3m, model.LotQty);
            // A display quantity of 200, above the 130 ordered, reads back as 0.
            model.DisplayQty = 200;
            Assert.Equal(0, model.DisplayQty);
        }

        [Fact]
        public void LotsCanBeTypedBeforeTheLotSizeIsKnown()
        {
            var model = SendOrderModel.Create(null);

            // With no lot size set, the typed lots are kept and shares stay 0.
            model.LotQty = 2.5m;
            Assert.Equal(2.5m, model.LotQty);
            Assert.Equal(0, model.Qty);
        }

        [Fact]
        public void LotPricesAreShownPerLot()
        {
            var model = SendOrderModel.Create(null);
            model.LotSize = 100;
            model.ShowLotPrice = true;

            // With lot prices shown, 12 per lot is 0.12 per share, and 0.5 per share shows as 50.
            model.DisplayPrice = 12;
            Assert.Equal(0.12m, model.SharePrice);
            model.SharePrice = 0.5m;
            Assert.Equal(50m, model.DisplayPrice);
        }

        [Fact]
        public void LevelOneQuoteFillsOnlyEmptyPrices()
        {
            var model = SendOrderModel.Create(null);
            Func<double, Level1Quote> quote = ask => new Level1Quote { LotSize = 1, PriceIncrement = 0.01, Quote = new BidAskQuote { Ask = new PriceSizeTime { Price = ask } } };

            // The first quote fills the stop price from the ask (10.5). The price typed next, 9,
            // and that stop price are both kept when the second quote brings 11.
            model.UpdateFromLevel1Quote(quote(10.5));
            model.SharePrice = 9;
            model.UpdateFromLevel1Quote(quote(11));

            Assert.Equal(9m, model.SharePrice);
            Assert.Equal(10.5m, model.ShareStopPrice);
            // An increment of 0.01 gives 2 decimals.
            Assert.Equal(2, model.PriceDecimals);
        }
    }
}
