/*
 * Caches native account id parameters keyed by market and trader login, and only in RealMoney
 * trading mode. Requests are triggered by the users provider: ManagedLoginsArrived sends them with
 * the forced flag false, ForcedManagedLoginsArrived with true. Responses are queued on a tasks
 * manager, while bus pushes are handled directly; both store each entry and raise
 * ParametersChanged. TryGetNativeAccountId reports false until a first response has been handled.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Service;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Users
{
	public class NativeAccountIdParametersProvider : IParametersProvider<NativeAccountIdParameters>,
	                                                 IMessageHandler<NativeAccountIdParameters>, INativeAccountIdProvider, IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Entries are added or overwritten per key and never removed.
		/// </summary>
		private readonly IDictionary<MarketAndLogin, NativeAccountIdParameters> nativeAccountIds;
		private readonly IBus bus;
		private readonly MultipleUsersProvider usersProvider;
		private readonly IRequestResponseSenderService senderService;
		private readonly ITradingModeIdentity tradingModeIdentity;
		/// <summary>
		/// Set after any response has been handled, including a null list or a processing error,
		/// and never reset.
		/// </summary>
		private bool isRequestResponded;
		private TasksManager tasksManager = new TasksManager(false);
		
		public event EventHandler<ParametersChangedEventArgs<NativeAccountIdParameters>> ParametersChanged;
		
		public NativeAccountIdParametersProvider(IBus bus, MultipleUsersProvider usersProvider, IRequestResponseSenderService senderService, ITradingModeIdentity tradingModeIdentity)
		{
			this.bus = bus;
			this.usersProvider = usersProvider;
			this.senderService = senderService;
			this.tradingModeIdentity = tradingModeIdentity;
			nativeAccountIds = new ConcurrentDictionary<MarketAndLogin, NativeAccountIdParameters>();

			bus.Subscribe(this, ChannelNames.IsFromServerManager);
			usersProvider.ManagedLoginsArrived += UsersProviderManagedLoginsArrived;
			usersProvider.ForcedManagedLoginsArrived += UsersProviderForcedManagedLoginsArrived;

			isRequestResponded = false;
		}

		public void Dispose()
		{
			usersProvider.ForcedManagedLoginsArrived -= UsersProviderForcedManagedLoginsArrived;
			usersProvider.ManagedLoginsArrived -= UsersProviderManagedLoginsArrived;
			bus.Unsubscribe(this, ChannelNames.IsFromServerManager);
		}

		/// <summary>
		/// Tries to get native account id for specified login.
		/// 
		/// </summary>
		/// <returns>
		/// true if server responded <seealso cref="isRequestResponded"/>
		/// </returns>
		public bool TryGetNativeAccountId(string traderName, Guid segmentId, out string nativeAccountId)
		{
			// A true result with an empty id means the server answered but has no entry for this
			// trader and segment.
			nativeAccountId = string.Empty;
			if (!isRequestResponded)
				return false;
			
			NativeAccountIdParameters parameters = FindParameters(traderName, segmentId);
			if (parameters != null)
			{
				nativeAccountId = parameters.NativeAccountId;
			}

			return true;
		}

		private void UsersProviderManagedLoginsArrived(string[] managedLogins)
		{
			SendAsyncRequest(managedLogins, false);
		}

		private void UsersProviderForcedManagedLoginsArrived(string[] managedLogins)
		{
			SendAsyncRequest(managedLogins, true);
		}
		
		private void SendAsyncRequest(string[] managedLogins, bool forcedInactiveParameters)
		{
			//native account ids are used in native mode only
			if(tradingModeIdentity.TradingMode != TradingMode.RealMoney)
				return;
			
			var request = new NativeAccountIdParametersDatabaseRequest(managedLogins, forcedInactiveParameters);
			SendAsyncRequest(request);
			
			logger.Info("Sending {0} {1}", nameof(NativeAccountIdParametersDatabaseRequest), request.RequestId);
			logger.Trace(request);
		}
		
		private void SendAsyncRequest(NativeAccountIdParametersDatabaseRequest request)
		{
			senderService.SendAsyncRequest<NativeAccountIdParametersDatabaseRequest, NativeAccountIdParametersDatabaseResponse>(request, "ServerManager", OnResponse);
		}

		private void OnResponse(NativeAccountIdParametersDatabaseRequest request, NativeAccountIdParametersDatabaseResponse response)
		{
			logger.Debug("{0} arrived on request {1}", nameof(NativeAccountIdParametersDatabaseResponse), request.RequestId);
			
			tasksManager.RunAsync(() =>
								  {
									  logger.Debug("Start handling response on request {0}", request.RequestId);
									  if (response.NativeAccountIdParameters == null)
									  {
										  isRequestResponded = true;
										  return;
									  }

									  try
									  {
										  logger.Debug("{0} native account id parameters updates arrived", response.NativeAccountIdParameters.Count);
										  logger.Trace(string.Join(", ", response.NativeAccountIdParameters.Select(naip => $"{naip.Market} - {naip.TraderId}")));
				
										  foreach(NativeAccountIdParameters parameters in response.NativeAccountIdParameters)
											  HandleNativeAccountIdParametersInternal(parameters);
									  }
									  catch (Exception ex)
									  {
										  logger.Error(ex, "error while processing native account id parameters database");
										  return;
									  }
									  finally
									  {
										  // Set in the finally so a failed batch still counts as
										  // responded, although the success log below is then
										  // skipped.
										  isRequestResponded = true;
									  }

									  logger.Info("Native account id parameters database succsessfully synchronized.");
								  });
		}

		private bool AddOrUpdateNativeAccountIdParameters(NativeAccountIdParameters parameters)
		{
			//native account ids are used in native mode only
			if(tradingModeIdentity.TradingMode != TradingMode.RealMoney)
				return false;
			
			// Entries with an Unknown market are rejected and raise no event.
			if (parameters.Market == Config.Enums.MajorMarkets.Unknown)
			{
				logger.Error("Trading market can't be unknown: {0}", parameters.TraderId);
				return false;
			}
			
			var marketAndLogin = new MarketAndLogin(parameters.Market, parameters.TraderId);
			nativeAccountIds[marketAndLogin] = parameters;

			return true;
		}

		public void Handle(NativeAccountIdParameters message, IDictionary<string, string[]> headers)
		{
			logger.Debug("Native account id parameters update {0} arrived", message);
			// Runs on the delivering thread, unlike database responses, which go through
			// tasksManager.
			HandleNativeAccountIdParametersInternal(message);
		}

		private void HandleNativeAccountIdParametersInternal(NativeAccountIdParameters message)
		{
			if(AddOrUpdateNativeAccountIdParameters(message))
				EventUtil.Raise(ParametersChanged, this, new ParametersChangedEventArgs<NativeAccountIdParameters>(message.Market.ToTradingMarket(TradingMode.RealMoney), message.TraderId, message));
		}

		/// <summary>
		/// Scans every cached entry, so the result holds one item per market stored for that
		/// trader.
		/// </summary>
		public List<NativeAccountIdParameters> GetAllParameters(string traderName)
		{
			traderName = traderName.ToLowerInvariant();
			// Case-insensitive match, as in FindParameters.
			return nativeAccountIds.Values.Where(p => p.TraderId?.ToLowerInvariant() == traderName).ToList();
		}

		public NativeAccountIdParameters FindParameters(string traderName, Guid segmentId)
		{
			// Only the segment's major market enters the key, so all segments mapping to the same
			// major market return the same entry.
			nativeAccountIds.TryGetValue(new MarketAndLogin(segmentId.ToMajorMarket(), traderName), out var result);
			return result;
		}

		public NativeAccountIdParameters FindParameters(string traderName, Config.Enums.MajorMarkets market)
		{
			// Converts the market to its RealMoney segment id, which the other overload maps back
			// to a major market.
			return FindParameters(traderName, market.ToTradingMarket(TradingMode.RealMoney).ToGuid());
		}
	}
}
