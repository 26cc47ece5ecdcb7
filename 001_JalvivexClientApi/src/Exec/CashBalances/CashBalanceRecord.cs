/*
 * Holds one immutable cash balance: a currency, an amount and the trading market it belongs to.
 * When built from a server BalanceRecord, the currency comes from the record's market through
 * ToMajorMarket and GetCurrency, not from a currency field of the record.
 */
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Exec.CashBalances
{
	public class CashBalanceRecord
	{
		private readonly Currencies currency;
		private readonly double balance;
		private TradingMarkets tradingMarket;

		public CashBalanceRecord(BalanceRecord serverBalance)
			: this(serverBalance.Market.ToMajorMarket().GetCurrency(), serverBalance.Balance, serverBalance.Market)
		{
		}

		public CashBalanceRecord(Currencies currency, double balance, TradingMarkets tradingMarket)
		{
			this.currency = currency;
			this.balance = balance;
			this.tradingMarket = tradingMarket;
		}

		/// <summary>The currency.</summary>
		public Currencies Currency
		{
			get { return currency; }
		}

		/// <summary>The balance.</summary>
		public double Balance
		{
			get { return balance; }
		}

		/// <summary>The trading market.</summary>
		public TradingMarkets TradingMarket
		{
			get { return tradingMarket; }
		}
	}
}
