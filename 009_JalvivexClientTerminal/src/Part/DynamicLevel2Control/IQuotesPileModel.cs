/*
 * Three contracts for a level 2 quote pile. The model gives the best prices, price step, position
 * side and quote lines, and raises update and ticker events. The trading data gives active limit
 * orders, in total or at one price, and the position. The position info gives ticker, average
 * price and side.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public interface IQuotesPileModel
    {
        double BestBidPrice { get; }
        double BestAskPrice { get; }
        double PriceStep { get; }
        PositionSide PositionSide { get; }
        IEnumerable<QuoteLine> Quotes { get; }

        event EventHandler Updated;
        event EventHandler TickerChanged;
    }

    public interface IQuotesPileTradingData
    {
        IEnumerable<IReadonlyOrder> GetActiveLimitOrders();
        IEnumerable<IReadonlyOrder> GetActiveLimitOrdersAtPrice(double price);
        IPositionInfo GetPosition();
    }

    public interface IPositionInfo
    {
        string Ticker { get; }
        double AvgPrice { get; }
        PositionSide Side { get; }
    }
}
