/*
 * Maps schedule event types to trading session states, and tells whether a session state allows
 * trading.
 */
namespace Jalvivex.Common.TradeSchedule
{
    using System;

    public static class MarketTradingSessionStateExtentions
    {
        /// <summary>
        /// True only for PreMarket, MainSession and PostMarket. Unknown, Closed and any other state
        /// give false.
        /// </summary>
        public static bool CanTrade(this MarketTradingSessionState state)
        {
            return state == MarketTradingSessionState.PreMarket ||
                state == MarketTradingSessionState.MainSession ||
                state == MarketTradingSessionState.PostMarket;
        }

        /// <summary>
        /// The order of checks matters. Undefined is tested first so it becomes Unknown rather than
        /// Closed. Then any type that TradeScheduleEvent.IsMarketOpen reports as not open becomes
        /// Closed, before the open types are told apart.
        /// </summary>
        public static MarketTradingSessionState ToMarketTradingSessionState(this TradeScheduleEventType scheduleEventType)
        {
            if (scheduleEventType == TradeScheduleEventType.Undefined)
            {
                return MarketTradingSessionState.Unknown;
            }

            if (!TradeScheduleEvent.IsMarketOpen(scheduleEventType))
            {
                return MarketTradingSessionState.Closed;
            }

            if (scheduleEventType == TradeScheduleEventType.PreMarket)
            {
                return MarketTradingSessionState.PreMarket;
            }

            if (scheduleEventType == TradeScheduleEventType.PostMarket)
            {
                return MarketTradingSessionState.PostMarket;
            }

            // Trading and AdditionalTrading both count as the main session.
            if (scheduleEventType == TradeScheduleEventType.Trading ||
                scheduleEventType == TradeScheduleEventType.AdditionalTrading)
            {
                return MarketTradingSessionState.MainSession;
            }

            // Reached only by an open type that matches none of the cases above.
            throw new NotSupportedException($"Unknown market state {scheduleEventType}");
        }
    }
}
