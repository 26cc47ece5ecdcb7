/*
 * Read-only data handed to order validators and pre-processors with each order: trader and
 * subordinate parameters, market session and quote, positions, buying power, profit and loss,
 * remaining quantities and locate limits.
 */
namespace Jalvivex.Risks.RiskManagement
{ 
    using Jalvivex.Common.TradeSchedule;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
    using Jalvivex.Risks.MarketState;
    public interface IValidationContext
    {
        ulong MaxLocate { get; }
        /// <summary>
        /// Nullable, so an implementation can report that no value applies.
        /// </summary>
        ulong? UsedLocateIfAccepted { get; }
        bool IsClosingOrder { get; }
        bool IsRevertingOrder { get; }
        ITradingParameters TraderParams { get; }
        ITradingParameters SubordinateTraderParams { get; }
        bool HasOwnAccount { get; }
        /// <summary>
        /// Nullable, so a missing borrow state is kept apart from every enum value.
        /// </summary>
        BorrowState? BorrowState { get; }
        bool LowAverageDayVolume { get; }
        /// <summary>
        /// A method rather than a property, so each call may do work instead of returning a stored
        /// value.
        /// </summary>
        TotalPositionOnMarket GetExchangePositionSync();
        Level1Quote CurrentLevel1 { get; }
        MarketTradingSessionState CurrentTradingSessionState { get; }
        bool IsCloseOrdersOnly { get; }
        bool IsAutoBlocked { get; }
        double OrderBuyingPower { get; }
        double UsedBuyingPower { get; }
        IReadonlyPosition TraderPosition { get; }
        bool HasUsages { get; }
        int OpenTraderPositionsCount { get; }
        double NetDayPnL { get; }
        double GrossDayPnL { get; }
        long QtyLeftToBuy { get; }
        long QtyLeftToSell { get; }
        long PositionQty { get; }
        double MarketOnCloseBPUsed { get; }
    }
}
