/*
 * Holds the current user's trading parameters for one market and exposes them to bindings, with
 * defaults when none exist. The market is mapped to a trading market through the current trading
 * mode. That trading market keys both the parameters lookup and the matching of balance updates.
 * The balance is read from the provider on each get and announced when an update for the same
 * trading market arrives.
 */
using System;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.CashBalances;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
    /// <summary>
    /// The current user's trading parameters in one market, read once (the summary gets a new
    /// model when they change), and the market's cash balance, which follows balance updates.
    /// </summary>
    public class AccountParametersModel : AutoNotifyBaseClass, IDisposable
    {
        private readonly ICashBalancesProvider balancesProvider;
        private readonly ICurrentUserService currentUserService;
        private readonly TradingMarkets tradingMarket;
        private readonly ImmutableTradingParameters parameters;

        public AccountParametersModel(MajorMarkets market, ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            ITradingModeIdentity tradingModeIdentity, ICashBalancesProvider balancesProvider, ICurrentUserService currentUserService)
        {
            Market = market;
            this.balancesProvider = balancesProvider;
            this.currentUserService = currentUserService;
            // Fixed at construction; a later change of trading mode is not followed.
            tradingMarket = market.ToTradingMarket(tradingModeIdentity.TradingMode);
            // Null when no parameters exist for this market; the properties below then report not
            // blocked, zero buying power and no execution server.
            parameters = traderParametersProvider.FindParameters(tradingMarket.ToGuid());
            // This subscription keeps the model reachable from the provider until Dispose.
            balancesProvider.UserCashBalanceUpdated += OnUserCashBalanceUpdated;
        }

        public MajorMarkets Market { get; }

        public string MarketName => Market.ToString();

        public bool IsBlocked => parameters != null && parameters.IsBlocked;

        public double DayBuyingPower => parameters?.DayBP ?? 0;

        public double NightBuyingPower => parameters?.NightBP ?? 0;

        public string ExecutionServer => parameters?.ExecutionServer;

        /// <summary>
        /// Null while the server has sent no balance for this market.
        /// </summary>
        public double? Balance => balancesProvider.FindBalance(currentUserService.FindLoginSync(), tradingMarket)?.Balance;

        private void OnUserCashBalanceUpdated(object sender, UserCashBalanceUpdatedEventArgs e)
        {
            // Updates for other trading markets are ignored.
            if (e.CashBalanceRecord.TradingMarket == tradingMarket)
            {
                RaisePropertyChanged(() => Balance);
            }
        }

        public void Dispose()
        {
            balancesProvider.UserCashBalanceUpdated -= OnUserCashBalanceUpdated;
        }
    }
}
