/*
 * Keeps an in-memory cache of cash balances per user and trading market, filled from
 * CashBalanceUpdate messages received over the bus. The constructor subscribes the instance and
 * Dispose unsubscribes it. Handle sends each message either to the manager path, which caches
 * every record and raises an event for each, or to the client path, which keeps only the logged-in
 * trader's records. Both paths store through GetUserBalances and UpdateUserBalances, and
 * GetBalances and FindBalance read under a lock on the same per-user dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using JetBrains.Annotations;
using NLog;

namespace Jalvivex.ClientApi.Exec.CashBalances
{
	/// <summary>
	/// This class used to keep local cache with balance per user and trading market
	/// </summary>
	public class CashBalancesProvider : ICashBalancesProvider, IMessageHandler<CashBalanceUpdate>, IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly IBus bus;
		private readonly ICurrentUserService currentUserService;

		/// <summary>
		/// Keyed by lowered user id
		/// </summary>
		private readonly ConcurrentDictionary<string, Dictionary<TradingMarkets, CashBalanceRecord>> userBalancesDictionary =
			new ConcurrentDictionary<string, Dictionary<TradingMarkets, CashBalanceRecord>>();

		public CashBalancesProvider(IBus bus, ICurrentUserService currentUserService)
		{
			this.bus = bus;
			this.currentUserService = currentUserService;
			// Dispose unsubscribes with this same channel filter.
			this.bus.Subscribe(this, ChannelNames.IsFromExeServer);
		}

		public void Dispose()
		{
			bus.Unsubscribe(this, ChannelNames.IsFromExeServer);
		}

		public void Handle(CashBalanceUpdate message, IDictionary<string, string[]> headers)
		{
			logger.Trace(() => "Got cash balance update from execution server...");
			// Managers cache every trader in the message; other users keep only their own records.
			if (currentUserService.IsManagerOrFailSync())
			{
				HandleManagerCashBalanceUpdate(message);
			}
			else
			{
				HandleClientCashBalanceUpdate(message);
			}
		}

		private void HandleManagerCashBalanceUpdate(CashBalanceUpdate message)
		{
			foreach (BalanceRecord b in message.Balances)
			{
				// GetUserBalances lowers this id for the cache key, but the event argument gets it
				// in the case the server sent.
				string loweredTraderId = b.TraderId;
				var record = new CashBalanceRecord(b);
				logger.Trace(() => string.Format("Cash balance data for {0}: {1} {2} {3}", loweredTraderId, record.Currency, record.Balance, record.TradingMarket));

				// Update cached data
				var userBalances = GetUserBalances(loweredTraderId);
				UpdateUserBalances(userBalances, record);

				// notify everyone
				RaiseUserCashBalanceUpdated(new UserCashBalanceUpdatedEventArgs(loweredTraderId, record));
			}
		}

		private void HandleClientCashBalanceUpdate(CashBalanceUpdate message)
		{
			string loweredCurrentTraderId = currentUserService.GetLoginOrFailSync().ToLowerInvariant();
			Dictionary<string, CashBalanceRecord[]> balances = message.Balances
				.GroupBy(b => b.TraderId.ToLowerInvariant())
				.ToDictionary(
					g => g.Key,
					g => g.Select(b => new CashBalanceRecord(b)).ToArray());

			// More than one group means the message held other traders' balances; those are only
			// logged, and just the current trader's group is used below.
			if (balances.Keys.Count > 1)
			{
				logger.Error("Trader '{0}' received balances of other users: {1}", loweredCurrentTraderId, balances.Keys.Except(new[] { loweredCurrentTraderId }).SafeJoin(", "));
			}

			CashBalanceRecord[] record;
			if (!balances.TryGetValue(loweredCurrentTraderId, out record))
			{
				logger.Error("Cash balance update received by trader '{0}' does not contain his balances!", loweredCurrentTraderId);
				return;
			}

			foreach (CashBalanceRecord r in record)
			{
				// update data we have
				var userBalances = GetUserBalances(loweredCurrentTraderId);
				UpdateUserBalances(userBalances, r);

				// notify only Trader user
				RaiseUserCashBalanceUpdated(new UserCashBalanceUpdatedEventArgs(loweredCurrentTraderId, r));
			}
		}

		private Dictionary<TradingMarkets, CashBalanceRecord> GetUserBalances([NotNull] string loweredUserId)
		{
			return userBalancesDictionary.GetOrAdd(loweredUserId.ToLowerInvariant(), unused => new Dictionary<TradingMarkets, CashBalanceRecord>());
		}

		private void UpdateUserBalances(Dictionary<TradingMarkets, CashBalanceRecord> userBalances, CashBalanceRecord update)
		{
			// ConcurrentDictionary guards only the outer map, so the inner dictionary is locked
			// here; the readers lock the same object.
			lock (userBalances)
			{
				// One record per market: a later record for the same market replaces the earlier
				// one, so two records for one market in a message leave the second.
				userBalances[update.TradingMarket] = update;
			}
		}

		private IList<CashBalanceRecord> CopyUserBalances(Dictionary<TradingMarkets, CashBalanceRecord> userBalances)
		{
			var result = new List<CashBalanceRecord>(userBalances.Count);
			lock (userBalances)
			{
				// Fresh records are built inside the lock, so the caller's list does not change
				// with later updates; the market comes from the dictionary key.
				result.AddRange(userBalances.Select(pair => new CashBalanceRecord(pair.Value.Currency, pair.Value.Balance, pair.Key)));
			}
			return result;
		}

		public void RaiseUserCashBalanceUpdated(UserCashBalanceUpdatedEventArgs args)
		{
			EventUtil.Raise(UserCashBalanceUpdated, this, args);
		}

		public event EventHandler<UserCashBalanceUpdatedEventArgs> UserCashBalanceUpdated;

		public IList<CashBalanceRecord> GetBalances(string userId)
		{
			if (userId == null)
			{
				throw new ArgumentNullException("userId");
			}
			// An unknown user gets an empty dictionary added, so the result is an empty list
			// rather than null.
			Dictionary<TradingMarkets, CashBalanceRecord> userBalances = GetUserBalances(userId.ToLowerInvariant());
			return CopyUserBalances(userBalances);
		}

		public CashBalanceRecord FindBalance(string userId, TradingMarkets market)
		{
			// Unlike GetBalances, a null id here is logged and yields null instead of throwing.
			if (userId == null)
			{
				logger.Error("User not defined");
				return null;
			}
			Dictionary<TradingMarkets, CashBalanceRecord> userBalances = GetUserBalances(userId.ToLowerInvariant());
			lock (userBalances)
			{
				CashBalanceRecord result;
				return userBalances.TryGetValue(market, out result) ? result : null;
			}
		}
	}
}
