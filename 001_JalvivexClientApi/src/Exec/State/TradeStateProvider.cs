/*
 * Answers read-only queries about a trader's orders, positions and executions by finding the
 * matching client trader states through the injected provider. Per-segment queries build a key
 * from segment id, market and trader id, and derive the market from the symbol when only a ticker
 * is given. Cross-segment queries use every state the provider returns for the trader. A missing
 * state yields null or an empty sequence. Most results are lazy LINQ queries over the state's live
 * collections, so they are evaluated only when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec.State
{
    public class TradeStateProvider : ITradeStateProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IGenericTraderStateProvider<IClientTraderState> _stsProvider;

        public TradeStateProvider(IGenericTraderStateProvider<IClientTraderState> stsProvider)
        {
            _stsProvider = stsProvider;
        }

        public IReadonlyOrder FindOrder(string traderId, string orderId)
        {
            // Searches states in the provider's order and stops at the first one that knows the
            // order id; returns null when none does.
            return GetAllExistingSts(traderId).Select(state => state.FindOrder(orderId)).FirstOrDefault(ord => ord != null);
        }

        public IReadonlyPosition FindPosition(string traderId, string symbol, Guid segmentId)
        {
            // The key is the segment id, the market derived from the symbol and the trader id; the
            // result is null when no such state exists.
            var market = SymbolUtils.GetMarket(symbol);

            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);

            return sts?.FindPosition(symbol);
        }

        public IEnumerable<IReadonlyPosition> GetNonflatPositions(string traderId, Jalvivex.Config.Enums.MajorMarkets market, Guid segmentId)
        {
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);

            if (sts == null)
            {
                return Enumerable.Empty<Position>();
            }

            // Non-flat means any non-zero quantity, so both long and short positions pass.
            return sts.Positions.Where(pos => pos.Qnty != 0);
        }

        public IEnumerable<IReadonlyPosition> GetAllPositions(string traderId, PositionSide side)
        {
            // Spans every segment and market of the trader, filtered only by side.
            return GetAllExistingSts(traderId).SelectMany(sts => sts.Positions.Where(pos => pos.PositionSide == side));
        }

        public IEnumerable<IReadonlyPosition> GetAllPositions(string traderId, Jalvivex.Config.Enums.MajorMarkets market, Guid segmentId)
        {
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);
            return sts?.Positions ?? Enumerable.Empty<Position>();
        }

        public IEnumerable<IReadonlyExecution> GetAllExecutions(string traderId, Jalvivex.Config.Enums.MajorMarkets market, Guid segmentId)
        {
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);
            return sts?.Executions ?? Enumerable.Empty<Execution>();
        }

        public IEnumerable<IReadonlyOrder> GetAllOrders(string traderId)
        {
            return GetAllExistingSts(traderId).SelectMany(state => state.Orders);
        }

        public IEnumerable<IReadonlyOrder> GetAllOrders(string traderId, string ticker, Guid segmentId)
        {
            var market = SymbolUtils.GetMarket(ticker);

            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);

            // Unlike the other lookups, a missing state is logged as an error here before the
            // empty result is returned.
            if (sts == null)
            {
                Logger.Error("STS [Ticker: {0}, Segment: {1},{2}] for {3} not found", ticker, segmentId, segmentId.ToTradingMarket(), traderId);
                return Enumerable.Empty<Order>();
            }

            // Orders of every status are returned, matched to the ticker with Equals.
            return sts.Orders.Where(order => order.Symbol.Equals(ticker));
        }
        
        public IReadonlyOrder FindFirstPlacedActiveOrder(string traderId, string ticker, Guid segmentId)
        {
            // The earliest PlaceTime wins. OrderBy is stable, so among equal times the order
            // listed first in the state wins. Returns null when no active order matches.
            return GetActiveOrders(traderId, ticker, segmentId).OrderBy(order => order.PlaceTime).FirstOrDefault();
        }
        
        public IReadonlyOrder FindLastPlacedActiveOrder(string traderId, string ticker, Guid segmentId)
        {
            // Mirrors FindFirstPlacedActiveOrder with the latest PlaceTime; ties again keep the
            // state's order.
            return GetActiveOrders(traderId, ticker, segmentId).OrderByDescending(order => order.PlaceTime).FirstOrDefault();
        }

        public IEnumerable<IReadonlyOrder> GetActiveOrders(string traderId, string ticker, Guid segmentId)
        {
            var market = SymbolUtils.GetMarket(ticker);

            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);

            if (sts == null)
            {
                return Enumerable.Empty<Order>();
            }

            return sts.Orders.Where(order => order.IsActive && order.Symbol.Equals(ticker));
        }

        public IEnumerable<IReadonlyOrder> GetActiveOrders(string traderId, Jalvivex.Config.Enums.MajorMarkets market, Guid segmentId)
        {
            var segmentMarketAndLogin = new SegmentMarketAndLogin(segmentId, market, traderId);
            var sts = _stsProvider.Find(segmentMarketAndLogin);
            // Returns every active order in the segment, whatever its symbol.
            return sts?.Orders.Where(order => order.IsActive) ?? Enumerable.Empty<Order>();
        }

        private IEnumerable<ISegmentTraderState> GetAllExistingSts(string traderId)
        {
            return _stsProvider.GetAllByUserId(traderId);
        }
    }
}
