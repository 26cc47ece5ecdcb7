using Jalvivex.ClientApi.Exec.State;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Risks;
using Jalvivex.Risks.MarketState;
using Jalvivex.Risks.RiskManagement;

namespace Jalvivex.ClientApi.Exec
{
    /// <summary>
    /// What the validators read about one order, taken from the client's own trader state. The
    /// client knows no locates, exchange positions, low-volume lists or trading session: those
    /// checks are the server's, and buying power is checked against the day limit. Figures are
    /// read when a validator asks, so a missing quote reaches the validator as its exception.
    /// </summary>
    public class ClientValidationContext : IValidationContext
    {
        private readonly Order order;
        private readonly IClientTraderState traderState;
        private readonly ILevel1Provider level1Provider;

        public ClientValidationContext(Order order, BorrowState? borrowState, IClientTraderState traderState,
            ILevel1Provider level1Provider, ImmutableTradingParameters tradingParameters)
        {
            this.order = order;
            BorrowState = borrowState;
            this.traderState = traderState;
            this.level1Provider = level1Provider;
            TraderParams = tradingParameters;
        }

        public ulong MaxLocate => 0;
        public ulong? UsedLocateIfAccepted => null;
        public bool IsClosingOrder => traderState.IsClosingOrder(order);
        public bool IsRevertingOrder => traderState.IsRevertingOrder(order);
        public ITradingParameters TraderParams { get; }
        // The order's trader's own parameters; TraderParams are the signed-in user's (a manager's when a manager sends).
        public ITradingParameters SubordinateTraderParams => traderState.TradingParameters;
        public bool HasOwnAccount => false;
        public BorrowState? BorrowState { get; }
        public bool LowAverageDayVolume => false;
        public TotalPositionOnMarket GetExchangePositionSync() => null;
        public Level1Quote CurrentLevel1 => level1Provider.TryGetLevel1Quote(order.Symbol, order.Market, out var quote) ? quote : null;
        public MarketTradingSessionState CurrentTradingSessionState => MarketTradingSessionState.MainSession;
        public bool IsCloseOrdersOnly => traderState.RiskStatus == TraderRiskStatus.CloseOnly;
        public bool IsAutoBlocked => traderState.RiskStatus == TraderRiskStatus.OutOfLimits;
        public double OrderBuyingPower => traderState.NewOrderBuyingPower(order);
        public double UsedBuyingPower => traderState.GetUsedBuyingPower();
        public IReadonlyPosition TraderPosition => traderState.FindPosition(order.Symbol);
        public bool HasUsages => traderState.HasUsages(order.Symbol);
        public int OpenTraderPositionsCount => traderState.GetOpenPositionsCount(true);
        public double NetDayPnL => traderState.Overalls.NetDayPnL;
        public double GrossDayPnL => traderState.Overalls.GrossDayPnL;
        public long QtyLeftToBuy => traderState.GetOrdersQtyLeftToBuy(order);
        public long QtyLeftToSell => traderState.GetOrdersQtyLeftToSell(order);
        public long PositionQty => TraderPosition?.Qnty ?? 0;
        public double MarketOnCloseBPUsed => traderState.GetMarketOnCloseBPUsed();
    }
}
