/*
 * Immutable carrier for a manual trade: symbol, segment, quantity, price, side, destination and
 * trader, all fixed by the constructor. ManualTradeService converts it into a transport
 * ManualTradeRequest before sending.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Exec
{
    public class ManualTradeRequestDomain
    {
        public ManualTradeRequestDomain(string symbol, Guid segmentId, double qty, double price, Side side, string destination, string traderId)
        {
            this.symbol = symbol;
            this.segmentId = segmentId;
            this.qty = qty;
            this.price = price;
            this.side = side;
            this.destination = destination;
            this.traderId = traderId;
        }

        private readonly string symbol;
        public string Symbol
        {
            get { return this.symbol; }
        }

        private readonly Guid segmentId;
        public Guid SegmentId
        {
            get { return this.segmentId; }
        }

        public Jalvivex.Config.Enums.MajorMarkets Market
        {
            // Computed from the symbol on every read rather than stored, so it always agrees with
            // Symbol.
            get { return SymbolUtils.GetMarket(this.symbol); }
        }

        /// <summary>
        /// Held as a double. ManualTradeService either scales it by the quote's lot size or
        /// requires it to be a whole number before sending.
        /// </summary>
        private readonly double qty;
        public double Qty
        {
            get { return this.qty; }
        }

        private readonly Side side;
        public Side Side
        {
            get { return this.side; }
        }

        private readonly double price;
        public double Price
        {
            get { return this.price; }
        }

        private readonly string destination;
        public string Destination
        {
            get { return this.destination; }
        }

        private readonly string traderId;
        public string TraderId
        {
            get { return this.traderId; }
        }
    }
}
