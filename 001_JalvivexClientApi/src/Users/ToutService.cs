/*
 * Opens the account top-up page through the shell, adding the current user's login as a query
 * parameter when one is known.
 */
using NLog;
using System;
using System.Diagnostics;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Users
{
	public class ToutService : IToutService
	{
		private const string TopUpBaseAddress = "https://reports.example/top-up";
		private const string TopUpUrlPathFormat = "{0}?login={1}";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly ICurrentUserService _currentUserService;
		private readonly ITradingModeIdentity _tradingModeIdentity;

		public ToutService(ICurrentUserService currentUserService, ITradingModeIdentity tradingModeIdentity)
		{
			_currentUserService = currentUserService;
			_tradingModeIdentity = tradingModeIdentity;
		}

		/// <summary>
		/// The top-up button is offered only in Simulation mode.
		/// </summary>
		public bool ShowTopUpAccountButton => _tradingModeIdentity.TradingMode == TradingMode.Simulation;

		public void TopUpAccount()
		{
			var url = TopUpBaseAddress;
			var login = _currentUserService.FindLoginSync();
			if (login != null)
			{
				// The login is escaped first; for example "jo&x" becomes "jo%26x", so it cannot
				// break the query string.
				url = string.Format(TopUpUrlPathFormat, TopUpBaseAddress, Uri.EscapeDataString(login));
			}

			try
			{
				// Failures to launch are logged and not rethrown, so the caller gets no signal
				// that the page did not open.
				Process.Start(url);
			}
			catch (Exception e)
			{
				Logger.Error("Could not open {0} in browser - {1}", url, e);
			}
		}

		public event EventHandler OnToutPoliticsChanged;
	}
}
