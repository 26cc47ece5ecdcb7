/*
 * Checks two order views. The orders table row for a stop order is expected to clear its limit
 * price and keep the trigger price. The chart order panel is expected to turn a position in shares
 * into lots.
 */
using Jalvivex.ClientTerminal.Part.ChartOrderEntryControl;
using Jalvivex.ClientTerminal.Part.OrderTableControl;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;
using static Terminal.Tests.Positions.AlertsServiceTests;

namespace Terminal.Tests.MarketData
{
    public class OrderWindowsTests
    {
        [Fact]
        public void OrdersTableShowsOnlyThePricesTheOrderTypeUses()
        {
            var order = new Order { Id = "o1", Symbol = "AAA~US", OrderType = OrderType.Stop, Price = 10, TriggerPrice = 9.5, Qty = 100 };
            // Fake comes from AlertsServiceTests through the static using. With no answer given,
            // every call to the ticker-info provider returns null.
            var row = OrdersRow.Create(order, "es1", "N1", Fake<ITickerInfoProvider>());

            row.UpdateFrom(order);

            Assert.Null(row.FormattablePrice.Price);
            Assert.Equal(9.5, row.FormattableStopPrice.Price);
        }

        [Fact]
        public void ChartPanelShowsAPositionPerLotWhereTheMarketTradesLots()
        {
            var model = ChartOrderEntryModel.Create(null);
            model.LotSize = 100;

            model.Update(new Position { Symbol = "ABC~UTEX", Qnty = -300, AggregatedExecutions = 450 });

            Assert.Equal(-3m, model.Qnty);
            // The test expects -300 shares at 100 per lot to give -3 lots, and 450 over those 3
            // lots to give 150 per lot. The sign is carried only by Qnty and IsShortPosition.
            Assert.Equal(150, model.AveragePrice, 6);
            Assert.True(model.IsShortPosition);
        }
    }
}
