using System;
using JetBrains.Annotations;

namespace Jalvivex.ClientApi.Exec.CashBalances
{
	/// <summary>
	/// Base for balance notifications. The record is the same instance stored in the cache.
	/// </summary>
	public class CashBalanceUpdatedEventArgs : EventArgs
	{
		private readonly CashBalanceRecord cashBalanceRecord;

		public CashBalanceUpdatedEventArgs(CashBalanceRecord cashBalanceRecord)
		{
			this.cashBalanceRecord = cashBalanceRecord;
		}

		/// <summary>The record.</summary>
		public CashBalanceRecord CashBalanceRecord
		{
			get { return cashBalanceRecord; }
		}
	}

	/// <summary>
	/// Adds the trader the balance belongs to, so one subscriber can tell users apart.
	/// </summary>
	public class UserCashBalanceUpdatedEventArgs : CashBalanceUpdatedEventArgs
	{
		private readonly string userId;

		/// <summary>
		/// Creates instance of <see cref="UserCashBalanceUpdatedEventArgs"/>.
		/// </summary>
		/// <param name="userId">Trader ID to whom notification concerns</param>
		/// <param name="cashBalanceRecord">The record</param>
		public UserCashBalanceUpdatedEventArgs(
			[NotNull] string userId, [NotNull] CashBalanceRecord cashBalanceRecord)
			: base(cashBalanceRecord)
		{
			this.userId = userId;
		}

		/// <summary>Trader ID to whom notification concerns</summary>
		[NotNull]
		public string UserId
		{
			get { return userId; }
		}
	}
}
