/*
 * Keeps, for each execution server, the destination names it reports per trading market, and
 * answers which destinations a trader may use. The constructor subscribes to InitialTraderSettings
 * on the bus. Handle resolves the sending channel to a server name, merges that message's market
 * lists into the shared per-server map, and then raises TraderSettingsChanged. GetDestinationsList
 * finds the trader's execution server through the trading parameters for the market and reads that
 * server's list. Dispose removes the bus subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;
using Jalvivex.ClientApi.Users;

namespace Jalvivex.ClientApi.Exec
{
    public class DestinationsProvider : IDestinationsProvider , IMessageHandler<InitialTraderSettings>, IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IBus bus;
        private readonly IChannelToExecutionServerNameConverter channelToExecutionServerNameConverter;
        private readonly IParametersProvider<Common.Transport.Tcp.Messages.UsersInventory.ImmutableTradingParameters> traderParametersProvider;
        private readonly ICurrentUserService currentUserService;
        private readonly ITradingModeIdentity tradingModeIdentity;

        /// <summary>
        /// The outer key is the execution server name, and the inner map goes from trading market
        /// to destination names; an entry appears only after that server has sent settings.
        /// </summary>
        private readonly ConcurrentDictionary<string, 
            System.Collections.Generic.Dictionary<TradingMarkets, string[]>> destinationsByExecutionServerNameDictionary = new ConcurrentDictionary<string, System.Collections.Generic.Dictionary<TradingMarkets, string[]>>();

        public event EventHandler<TraderSettingsChangedEventArgs> TraderSettingsChanged;

        public DestinationsProvider(IBus bus,
                                    IChannelToExecutionServerNameConverter channelToExecutionServerNameConverter,
                                    IParametersProvider<Common.Transport.Tcp.Messages.UsersInventory.ImmutableTradingParameters> traderParametersProvider,
                                    ICurrentUserService currentUserService,
                                    ITradingModeIdentity tradingModeIdentity)
        {
            this.bus = bus;
            this.channelToExecutionServerNameConverter = channelToExecutionServerNameConverter;
            this.traderParametersProvider = traderParametersProvider;
            this.currentUserService = currentUserService;
            this.tradingModeIdentity = tradingModeIdentity;

            bus.Subscribe<InitialTraderSettings>(this);
        }

        public string[] GetDestinationsList(MajorMarkets market)
        {
            // The current login is passed on, so a null or empty login makes the other overload
            // throw ArgumentNullException.
            return GetDestinationsList(currentUserService.FindLoginSync(), market);
        }

        public string[] GetDestinationsList(string traderId, MajorMarkets market)
        {
            if (string.IsNullOrEmpty(traderId))
            {
                throw new ArgumentNullException(nameof(traderId));
            }

            // The trading market comes from both the major market and the current trading mode, so
            // the same major market can resolve to different parameters and destinations.
            TradingMarkets tradingMarket = market.ToTradingMarket(tradingModeIdentity.TradingMode);

            var traderParameters = traderParametersProvider.FindParameters(traderId, tradingMarket.ToGuid());

            if (traderParameters == null)
            {
                return null;
            }

            // Without an assigned execution server there is no key to look up.
            if (string.IsNullOrEmpty(traderParameters.ExecutionServer))
                return null;

            System.Collections.Generic.Dictionary<TradingMarkets, string[]> destinationsByMarket;
            // Null here means the trader's server has not yet sent InitialTraderSettings.
            if (!destinationsByExecutionServerNameDictionary.TryGetValue(traderParameters.ExecutionServer, out destinationsByMarket))
            {
                return null;
            }

            string[] result;
            // TryGetValue sets result to null when the server sent no list for this market, so the
            // caller gets null rather than an exception.
            destinationsByMarket.TryGetValue(tradingMarket, out result);
            return result;
        }

        public void Handle(InitialTraderSettings message, System.Collections.Generic.IDictionary<string, string[]> headers)
        {
            // The From header names the sending channel, which is mapped to the server name used
            // as the key.
            var serverName = channelToExecutionServerNameConverter.Convert(headers.From());
            if (serverName == null)
            {
                logger.Warn("failed to determine execution server name for incoming channel. message is to be ignored");
                return;
            }

            logger.Debug("Got initial trader settings {0}", message);

            // The first message from a server creates its map; later messages update it in place,
            // so markets missing from a newer message keep their earlier lists.
            System.Collections.Generic.Dictionary<TradingMarkets, string[]> destinationsByMarket =
                destinationsByExecutionServerNameDictionary.GetOrAdd(
                    serverName, (sName) => new System.Collections.Generic.Dictionary<TradingMarkets, string[]>());

            foreach (var destinationList in message.DestinationList)
            {
                // A market already present is overwritten by the new array.
                destinationsByMarket[destinationList.Key] = destinationList.Value;

                logger.Info("Destinations list: [{0}]. For Market: {1}",
                            string.Join(",", destinationsByMarket[destinationList.Key]),
                            destinationList.Key);
            }

            // The event is raised only after every list is stored, so handlers that call
            // GetDestinationsList see the new values.
            EventUtil.Raise(TraderSettingsChanged, this,
                new TraderSettingsChangedEventArgs(message));
        }

        public void Dispose()
        {
            bus.Unsubscribe<InitialTraderSettings>(this);
        }
    }
}
