/*
 * Caches data parameters per major market and login. They are fed by ImmutableDataParameters
 * messages from the server manager over the bus and by DataParametersDatabaseResponse batches.
 * Both paths run through tasksManager into HandleDataParametersInternal. That method stores
 * entries that belong to the current trading mode and then raises ParametersChanged. The cache
 * also answers which logins are tied to a given data server within a major market.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.ClientApi.Users
{
	public class DataParametersProvider : IParametersProvider<ImmutableDataParameters>,
										  IServerRelatedUsersProvider,
                                          IMessageHandler<ImmutableDataParameters>, 
                                          IDisposable
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
	    /// <summary>
	    /// Keyed like the trading cache. A later entry for the same major market and login replaces
	    /// the earlier one.
	    /// </summary>
	    private readonly IDictionary<MarketAndLogin, ImmutableDataParameters> dataParameters;
		private readonly IBus bus;
        private readonly IRequestResponseSenderService senderService;
        private readonly ITradingModeIdentity tradingModeIdentity;

        public event EventHandler<ParametersChangedEventArgs<ImmutableDataParameters>> ParametersChanged;
        
	    
	    /// <summary>
	    /// Handler and response work is handed to this manager instead of running on the caller's
	    /// thread.
	    /// </summary>
	    private TasksManager tasksManager = new TasksManager(false);

	    public DataParametersProvider(IBus bus, IRequestResponseSenderService senderService,
	                                              ITradingModeIdentity tradingModeIdentity)
		{
			this.bus = bus;
		    this.senderService = senderService;
		    this.tradingModeIdentity = tradingModeIdentity;
		    dataParameters = new ConcurrentDictionary<MarketAndLogin, ImmutableDataParameters>();

			bus.Subscribe<ImmutableDataParameters>(this, ChannelNames.IsFromServerManager);
		}

		public void Dispose()
		{
			bus.Unsubscribe<ImmutableDataParameters>(this, ChannelNames.IsFromServerManager);
		}
        
        
		/// <summary>
		/// Only the trading mode is checked here. The major market is stored as ToMajorMarket
		/// returns it, with no separate check for an unknown market.
		/// </summary>
		private bool AddOrUpdateDataParameters(ImmutableDataParameters parameters)
		{
			var market = parameters.SegmentId.ToTradingMarket();
			if (market.ToTradingMode() != tradingModeIdentity.TradingMode)
			{
				logger.Error("Got ImmutableDataParameters for {0} and {1} market which does not correspond to trading mode {2}",
				             parameters.Login, market, tradingModeIdentity.TradingMode);
				return false;
			}


			var majorMarket = parameters.SegmentId.ToMajorMarket();
			dataParameters[new MarketAndLogin(majorMarket, parameters.Login)] = parameters;
			return true;
		}

        public List<ImmutableDataParameters> GetAllParameters(string traderName)
        {
            // traderName must not be null, because it is lower-cased without a null check. Stored
            // logins are compared lower-cased, so matching ignores case.
            traderName = traderName.ToLowerInvariant();
            return dataParameters.Values.Where(p => p.Login?.ToLowerInvariant() == traderName).ToList();
        }

        public ImmutableDataParameters FindParameters(string userName, Guid segmentId)
        {
            var majorMarket = segmentId.ToMajorMarket();
            // Ignores case: MarketAndLogin lower-cases the login.
            dataParameters.TryGetValue(new MarketAndLogin(majorMarket, userName), out var result);
            return result;
        }

        private void SendAsyncRequest(DataParametersDatabaseRequest request)
        {
            // Requests are addressed to the server named "ServerManager", and OnResponse receives
            // the reply.
            senderService.SendAsyncRequest<DataParametersDatabaseRequest, DataParametersDatabaseResponse>(request,
                "ServerManager", OnResponse);
        }

        private void OnResponse(DataParametersDatabaseRequest request,
                                DataParametersDatabaseResponse response)
        {
            logger.Debug("{0} arrived on request {1}", nameof(DataParametersDatabaseResponse), request.RequestId);
            tasksManager.RunAsync(
                () =>
                {

                    logger.Debug("Start handling response on request {0}", request.RequestId);
                    
                    // A null list is logged and skipped, so nothing is stored and no event is
                    // raised.
                    if (response.DataParameters == null)
                    {
                        logger.Warn("Got DataParametersDatabaseResponse with null {0} will haven't been processed.",
                            nameof(response.DataParameters));
                        return;
                    }
                    // One try covers the whole loop. An exception on one parameter stops the rest
                    // of the batch and skips the success log. Entries handled before it stay
                    // stored, and their events have already been raised.
                    try
                    {
                        logger.Debug("{0} data parameters updates arrived", response.DataParameters.Count);
                        logger.Trace(string.Join(", ", response.DataParameters.Select(dp => $"{dp.SegmentId} - {dp.Login}")));
                        foreach (var parameter in response.DataParameters)
                        {
                            HandleDataParametersInternal(parameter);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "error while processing data parameters database");
                        return;
                    }

                    logger.Info("Data parameters database succsessfully synchronized.");
                });
        }
        
        public void Handle(ImmutableDataParameters message, IDictionary<string, string[]> headers)
        {
            // Pushed updates go through the same tasksManager as response batches.
            tasksManager.RunAsync(() =>
            {
                logger.Debug("Data parameters update {0} arrived", message);
                HandleDataParametersInternal(message);
            });
        }

        private void HandleDataParametersInternal(ImmutableDataParameters message)
        {
            if (AddOrUpdateDataParameters(message))
            {
                // The event fires only when the parameter was actually stored, that is, when it
                // matches the current trading mode.
                ParametersChanged?.Invoke(this,
                    new ParametersChangedEventArgs<ImmutableDataParameters>(message.SegmentId,
                        message.SegmentId.ToMajorMarket(), message.Login, message));
            }   
        }

        /// <summary>
        /// Returns a new set each call. A null server name is logged and yields an empty set.
        /// </summary>
        public ISet<string> GetRelatedUsers(string serverName, MajorMarkets market)
        {
            if (serverName == null)
            {
                logger.Error($"Server name can't be null");
                return new HashSet<string>();
            }
            // The market must match the segment's major market, and DataServer must match
            // serverName exactly. Logins are lower-cased, so "Trader1" and "trader1" become one
            // element, and an entry with a null Login adds null.
            return new HashSet<string>(dataParameters.Values.Where(dp => dp.SegmentId.ToMajorMarket() == market
                 && dp.DataServer == serverName).Select(tp => tp.Login?.ToLowerInvariant()).Distinct());
        }
    }
}
