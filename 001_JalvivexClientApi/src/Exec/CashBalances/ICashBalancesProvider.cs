/*
 * Returns cash balance records for a user, either all of them or the one for a trading market, and
 * raises an event when a user's cash balance updates.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Exec.CashBalances
{
    public interface ICashBalancesProvider
    {
        event EventHandler<UserCashBalanceUpdatedEventArgs> UserCashBalanceUpdated;
        IList<CashBalanceRecord> GetBalances(string userId);
        CashBalanceRecord FindBalance(string userId, TradingMarkets market);
    }
}
