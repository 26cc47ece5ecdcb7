/*
 * Exception for a user with no trader state on a given market; it keeps the market and user for
 * callers and puts both in the message.
 */
using Jalvivex.Config.Enums;
using System;

namespace Jalvivex.Risks.TraderState
{
    public class MarketTraderStateNotDefinedException : Exception
    {
        public MarketTraderStateNotDefinedException(MajorMarkets market, string user) : base("Market " + market + " is not defined for " + user)
        {
            User = user;
            Market = market;
        }

        public MajorMarkets Market { get; private set; }
        public string User { get; private set; }
    }
}
