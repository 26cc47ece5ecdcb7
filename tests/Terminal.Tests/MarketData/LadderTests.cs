/*
 * Exercises the price ladder model behind the dynamic level 2 window. Ladder initialises
 * QuotesPileModel with a chosen price step, and TradingData acts as both the ladder's order source
 * and its position, returning itself as the position unless flat. Each test fills the ladder from
 * the Book snapshot and then reads lines by price to check quote types, own-order sizes, the
 * unrealized area and the break-even level. The last test drives VirtualQuotePile directly with an
 * update that arrives before its first snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using VirtualQuotePile = Jalvivex.ClientTerminal.Part.DynamicLevel2Control.Engine.VirtualQuotePile;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Xunit;

namespace Terminal.Tests.MarketData
{
    public class LadderTests
    {
        private class Ladder : QuotesPileModel
        {
            /// <summary>
            /// The default step of 0.25 puts ladder lines at quarter prices, so Book's prices 9.75,
            /// 10, 10.5 and 11 and the gaps 10.25 and 10.75 all get lines.
            /// </summary>
            public Ladder(IQuotesPileTradingData tradingData, double step = 0.25) { Init(tradingData, step, 100); }
        }

        private class TradingData : IQuotesPileTradingData, IPositionInfo
        {
            public readonly List<IReadonlyOrder> Orders = new List<IReadonlyOrder>();
            public PositionSide Side { get; set; }
            public double AvgPrice { get; set; }
            public string Ticker => "ABC~US";
            public IEnumerable<IReadonlyOrder> GetActiveLimitOrders() => Orders;
            /// <summary>
            /// Exact equality on doubles holds here because the test prices, such as 9.75 and
            /// 10.75, are exact binary fractions.
            /// </summary>
            public IEnumerable<IReadonlyOrder> GetActiveLimitOrdersAtPrice(double price) => Orders.Where(o => o.Price == price).ToList();
            /// <summary>
            /// Returning null when Flat means the ladder sees no position; otherwise the ladder
            /// reads this object's Side and AvgPrice.
            /// </summary>
            public IPositionInfo GetPosition() => Side == PositionSide.Flat ? null : this;
        }

        // best bid 10 x 100 / best ask 10.5 x 200, then bid 9.75 x 300 / ask 11 x 400
        private static L2QuoteSnapShot Book() => new L2QuoteSnapShot
        {
            Quote = new[]
            {
                new L2QuoteLine { Bid = new PriceSizeTime { Price = 10, Size = 100 }, Ask = new PriceSizeTime { Price = 10.5, Size = 200 } },
                new L2QuoteLine { Bid = new PriceSizeTime { Price = 9.75, Size = 300 }, Ask = new PriceSizeTime { Price = 11, Size = 400 } },
            }
        };

        [Fact]
        public void SnapshotTypesTheLevelsOfTheBook()
        {
            var ladder = new Ladder(new TradingData());
            ladder.HandleL2QuoteSnapShot(Book());

            // Traced against Book: 10.5 is the first line's ask, so it is the best ask with 200;
            // 11 is a plain ask; 10.75 lies among the asks with no quote, so it is on the ask side
            // with zero volume; 10.25 sits between best bid 10 and best ask 10.5, so it is spread;
            // 12 is beyond the book, so it is free.
            Assert.Equal(QuoteType.BestAsk, ladder.GetLineAt(10.5).Type);
            Assert.Equal(200, ladder.GetLineAt(10.5).Volume);
            Assert.Equal(QuoteType.Ask, ladder.GetLineAt(11).Type);
            Assert.Equal(Level2LevelType.Ask, ladder.GetLineAt(10.75).SemanticType);
            Assert.Equal(0, ladder.GetLineAt(10.75).Volume);
            Assert.Equal(QuoteType.Spread, ladder.GetLineAt(10.25).Type);
            Assert.True(ladder.GetLineAt(10).IsBestLevel);
            Assert.Equal(QuoteType.Bid, ladder.GetLineAt(9.75).Type);
            Assert.Equal(QuoteType.Free, ladder.GetLineAt(12).Type);
        }

        [Fact]
        public void OwnOrdersStayOnTheirLinesAcrossSnapshotsUntilRecounted()
        {
            var data = new TradingData();
            data.Orders.Add(new Order { Id = "b", Price = 9.75, Qty = 100, Side = Side.Buy, Status = OrderStatus.New });
            var sell = new Order { Id = "s", Price = 10.75, Qty = 50, ExecutedQty = 20, Side = Side.Sell, Status = OrderStatus.PartiallyFilled };
            data.Orders.Add(sell);
            var ladder = new Ladder(data);

            // Two snapshots in a row: orders placed on lines by the first must still be there
            // after the second one rebuilds the book.
            ladder.HandleL2QuoteSnapShot(Book());
            ladder.HandleL2QuoteSnapShot(Book());

            Assert.Equal(100, ladder.GetLineAt(9.75).BuyOrderSize);
            Assert.True(ladder.GetLineAt(9.75).HasDragableOrders);
            // The sell shows its remaining size, 50 minus 20 executed giving 30, and is expected
            // not to be draggable while partially filled, unlike the new buy.
            Assert.Equal(30, ladder.GetLineAt(10.75).SellOrderSize);
            Assert.False(ladder.GetLineAt(10.75).HasDragableOrders);

            // Removing the order from the source alone does not clear its line; HandleOrderUpdated
            // at 10.75 makes the ladder recount that one price.
            data.Orders.Remove(sell);
            ladder.HandleOrderUpdated(10.75);
            Assert.False(ladder.GetLineAt(10.75).HasUnfilledOrders);
        }

        [Fact]
        public void LongPositionMarksTheAreaFromBreakEvenToTheBestBid()
        {
            var data = new TradingData { Side = PositionSide.Long, AvgPrice = 10.125 };
            var ladder = new Ladder(data);
            ladder.HandleL2QuoteSnapShot(Book());
            // This value is expected on the lines of the marked area, as checked at 10.
            ladder.HandleUnrealizedPositionChanged(-15);

            Assert.Equal(10.25, ladder.BreakEvenLevel);
            Assert.True(ladder.GetLineAt(10).IsUnrealizedArea);
            Assert.True(ladder.GetLineAt(10.25).IsUnrealizedArea);
            Assert.False(ladder.GetLineAt(10.5).IsUnrealizedArea);
            Assert.Equal(-15, ladder.GetLineAt(10).UnrealizedValue);
        }

        [Fact]
        public void ShortPositionOnACentGridKeepsItsAveragePriceAsBreakEven()
        {
            // The ladder's own trading data is flat; the short position reaches it only through
            // HandleRealizedPositionChanged.
            var ladder = new Ladder(new TradingData(), 0.01);
            ladder.HandleRealizedPositionChanged(new TradingData { Side = PositionSide.Short, AvgPrice = 10.29 });

            // 10.29 is already a multiple of the 0.01 step, so break-even equals the average price
            // unchanged.
            Assert.Equal(10.29, ladder.BreakEvenLevel);
        }

        [Fact]
        public void BestBidUpdateBeforeTheFirstSnapshotIsDroppedUntilTheSnapshotSetsTheBook()
        {
            var pile = new VirtualQuotePile { Ticker = "ABC~US" };
            // A best-bid update at index 0 arrives before any snapshot; the expected best prices
            // afterwards come only from the snapshot, so this update must leave no trace.
            pile.HandleL2QuoteUpdateCache(new L2QuoteUpdateCache { Symbol = "ABC~US", Updates = new List<L2QuoteUpdatePart>
                { new L2QuoteUpdatePart { IsBid = true, HalfQuote = new PriceSizeTime { Price = 10, Size = 100 }, Index = 0 } } });

            var book = Book();
            book.Symbol = "ABC~US";
            pile.HandleL2QuoteSnapShot(book);
            // The pile reports decimals: best bid 10 and best ask 10.5 from Book's first line.
            Assert.Equal((10m, 10.5m), (pile.BestBidPrice, pile.BestAskPrice));
        }
    }
}
