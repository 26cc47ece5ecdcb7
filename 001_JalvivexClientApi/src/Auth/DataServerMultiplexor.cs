/*
 * Routes data requests from the bus to the data-server channel that serves the requested market
 * and data type. When a server's capabilities are reported, UpdateCapabilities parses the
 * capability strings into three maps, from market, from market-and-data-type pair, or from news
 * type, to channel name. DestroyChannel removes one server's entries and Clear empties all of
 * them. Each Handle method picks a data type for its request and looks up a channel, with the
 * exact pair taking priority over the market-wide entry. It then either sends the message there or
 * logs and drops it. Subscribe and Unsubscribe attach and detach all nine handlers on the bus.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.ClientApi.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Service;
using Jalvivex.Common.Threading;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils.Extensions;
using NLog;

namespace Jalvivex.ClientApi.Auth
{
    public class DataServerMultiplexor : ServerMultiplexorBase,
        IMessageHandler<DataSubscriptionRequest>,
        IMessageHandler<BatchOneMarketDataSubscriptionRequest>, 
        IMessageHandler<PrintsHistoryRequest>,
        IMessageHandler<HistoryChartRequest>,
        IMessageHandler<MarketScheduleRequest>,
        IMessageHandler<TwitterSubscriptionRequest>,
        IMessageHandler<MarketLevel1SnapshotRequest>,
        IMessageHandler<ForceUpdateQuoteSnapShot>,
        IMessageHandler<AllSymbolsRequest>
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This exact, case-sensitive capability string marks a server as the Twitter news source.
        /// It is also the key used in newsTypeToServer.
        /// </summary>
        private const string TwitterCapabilityId = "TWITTER";

        private readonly ConcurrentDictionary<string, string> newsTypeToServer = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Channel for servers that announce a whole market. It is used when no server has
        /// announced the specific market and data type pair held in marketDataTypeToServer.
        /// </summary>
        private readonly ConcurrentDictionary<MajorMarkets, string> marketToServer = new ConcurrentDictionary<MajorMarkets, string>();
        private readonly ConcurrentDictionary<MarketDataType, string> marketDataTypeToServer = new ConcurrentDictionary<MarketDataType, string>();

        public DataServerMultiplexor(IBus bus, 
            IProtoBufLittleEndianSerializer littleEndianSerializer,
            IProtoBufBigEndianSerializer bigEndianSerializer,
            IResponseService responseService)
            : base(bus, littleEndianSerializer, bigEndianSerializer, responseService, MultiplexorTypes.Data)
        {
        }

        protected override void Subscribe()
        {
            // Every request type is registered with the same filter, and Unsubscribe must mirror
            // this list so that no handler stays attached.
            bus.Subscribe<DataSubscriptionRequest>(this, IsToMyTypeServer);
            bus.Subscribe<BatchOneMarketDataSubscriptionRequest>(this, IsToMyTypeServer);
            bus.Subscribe<PrintsHistoryRequest>(this, IsToMyTypeServer);
            bus.Subscribe<HistoryChartRequest>(this, IsToMyTypeServer);
            bus.Subscribe<MarketScheduleRequest>(this, IsToMyTypeServer);
            bus.Subscribe<TwitterSubscriptionRequest>(this, IsToMyTypeServer);
            bus.Subscribe<MarketLevel1SnapshotRequest>(this, IsToMyTypeServer);
            bus.Subscribe<ForceUpdateQuoteSnapShot>(this, IsToMyTypeServer);
            bus.Subscribe<AllSymbolsRequest>(this, IsToMyTypeServer);
        }


        protected override void Unsubscribe()
        {
            bus.Unsubscribe<DataSubscriptionRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<BatchOneMarketDataSubscriptionRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<PrintsHistoryRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<HistoryChartRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<MarketScheduleRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<TwitterSubscriptionRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<MarketLevel1SnapshotRequest>(this, IsToMyTypeServer);
            bus.Unsubscribe<ForceUpdateQuoteSnapShot>(this, IsToMyTypeServer);
            bus.Unsubscribe<AllSymbolsRequest>(this, IsToMyTypeServer);
        }
        

        protected override void UpdateCapabilities(ReadOnlyServerInfo server, string channelName)
        {
            IList<MajorMarkets> markets = new List<MajorMarkets>();
            IList<MarketDataType> marketDataTypes = new List<MarketDataType>();
            bool addTwitter = false;
            foreach (var capability in server.Capabilities)
            {
                // A capability with a colon is read as a market and a data type code, so a market
                // name followed by :L1 becomes (market, Level1). One without a colon is either a
                // whole market or the Twitter marker.
                if (capability.Contains(":"))
                {
                    var split = capability.Split(':');
                    // With extra parts, as in M:C:x, only a warning is logged and the first two
                    // parts are still used. Too few parts skip the entry.
                    if (split.Length > 2)
                    {
                        logger.Warn("Unknown capability format: {0}", capability);
                    }
                    else if (split.Length < 2)
                    {
                        logger.Error("Unknown capability format: {0}", capability);
                        continue;
                    }

                    MajorMarkets market;
                    DataType dataType;

                    // Entries whose market or type code is not recognised are dropped without a
                    // log.
                    if (CapabilitiesHelper.TryGetMarket(split[0], out market)
                        && DataTypeHelpers.TryGetType(split[1], out dataType))
                    {
                        marketDataTypes.Add(new MarketDataType(market, dataType));
                    }
                }
                else 
                {
                    MajorMarkets value;
                    if (CapabilitiesHelper.TryGetMarket(capability, out value))
                    {
                        markets.Add(value);
                    }
                    else if (!addTwitter && capability == TwitterCapabilityId)
                    {
                        addTwitter = true;
                    }
                }
                
            }

            foreach (var market in markets)
            {
                // GetOrAdd keeps an existing entry, so the first server to announce a market keeps
                // it until its channel is destroyed or Clear runs.
                marketToServer.GetOrAdd(market, channelName);
            }

            foreach (var marketDataType in marketDataTypes)
            {
                bool exists;
                marketDataTypeToServer.GetOrAdd(marketDataType, cn => channelName, out exists);
                if (!exists)
                {
                    logger.Warn("Duplicated channel {0} for {1}: existing channels {2}", channelName, marketDataType, marketDataTypeToServer.SafeSurroundAndJoin(", ", "[", "]"));

                }
            }

            if (addTwitter)
            {
                bool exists;
                newsTypeToServer.GetOrAdd(TwitterCapabilityId, cn => channelName, out exists);
                if (!exists)
                {
                    logger.Warn("Duplicated channel {0} for twitter", channelName);

                }
            }
        }

        /// <summary>
        /// Calls the base Clear first, then empties all three routing maps, so lookups find nothing
        /// until UpdateCapabilities runs again.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            newsTypeToServer.Clear();
            marketToServer.Clear();
            marketDataTypeToServer.Clear();
        }

        public override void DestroyChannel(ReadOnlyServerInfo server)
        {
            base.DestroyChannel(server);
            // The name is rebuilt from the server's address and port. Only map entries whose
            // stored channel name equals it are removed, so it has to match the name
            // UpdateCapabilities received.
            var channelName = ChannelNames.GenerateSpecificChannelName(ChannelName, server.Address, server.Port);

            RemoveServerReliableParameters(newsTypeToServer, channelName);

            RemoveServerReliableParameters(marketToServer, channelName);

            RemoveServerReliableParameters(marketDataTypeToServer, channelName);
        }

        private static void RemoveServerReliableParameters<TKey>(IDictionary<TKey, string> parametersDictionary, string serverChannelName)
        {
            // Selects every key that points at the given channel, so one server's market, pair and
            // news entries are each cleared in one pass per map.
            var keysToDelete = parametersDictionary.Where(pair => pair.Value == serverChannelName).Select(pair => pair.Key);

            foreach (var key in keysToDelete)
            {
                parametersDictionary.Remove(key);
            }
        }

        /// <summary>
        /// Looks up the exact pair first and falls back to the market-wide entry. For example, if
        /// server A announced market M and server B announced M:L1, Level1 requests go to B while
        /// Chart requests go to A. Returns null when neither entry exists.
        /// </summary>
        private string GetChannelByMarket(MajorMarkets market, DataType type)
        {
            string channelName;
            if (marketDataTypeToServer.TryGetValue(new MarketDataType(market, type), out channelName))
            {
                return channelName;
            }

            if (marketToServer.TryGetValue(market, out channelName))
            {
                return channelName;
            }
            return null;
        }

        protected override void RegisterOutgoingMessageTypes(ServerProxy proxy)
        {
            // Registration goes through ClientApiInstaller so each new proxy knows the outgoing
            // protobuf message types for a data server.
            ClientApiInstaller.RegisterOutgoingProtoBufMessagesToDataServer(proxy);
        }

        private string GetChannelByNewsType(string newsType)
        {
            string channelName;
            if (!newsTypeToServer.TryGetValue(newsType, out channelName))
            {
                return null;
            }

            return channelName;
        }

        /// <summary>
        /// Shared by the market-based handlers. A failed lookup logs a warning naming the market
        /// and the multiplexor type, and the caller drops the message.
        /// </summary>
        private bool TryGetChannel(MajorMarkets market, DataType type, out string channelName)
        {
            channelName = GetChannelByMarket(market, type);
            if (channelName == null)
            {
                logger.Warn("No {1} server for market {0} found", market, MultiplexorType);
                return false;
            }
            return true;
        }

        public void Handle(DataSubscriptionRequest message, IDictionary<string, string[]> headers)
        {
            // An unknown market is rejected with an error log before any lookup, and the request
            // is dropped.
            if (message.Market == MajorMarkets.Unknown)
            {
                logger.Error("Could not parse market from symbol: {0}", message);
                return;
            }

            string channelName;
            // Prints subscriptions go to the server holding Chart data; every other data type is
            // served by the Level1 server.
            if (!TryGetChannel(message.Market, message.DataType == DataTypes.Prints ? DataType.Chart : DataType.Level1, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(BatchOneMarketDataSubscriptionRequest message, IDictionary<string, string[]> headers)
        {
            string channelName;
            // The batch message carries its own data type, so that type is looked up as it is
            // rather than being mapped.
            if (!TryGetChannel(message.Market, message.DataType, out channelName))
            {
                return;
            }

            // Batch requests go out through the base-class sender instead of SendToChannel.
            SendBatchDatasubscriptionRequestToServer(message, channelName);
        }

        public void Handle(PrintsHistoryRequest message, IDictionary<string, string[]> headers)
        {
            if (message.Market == MajorMarkets.Unknown)
            {
                logger.Error("Could not parse market from symbol: {0}", message);
                return;
            }

            string channelName;
            // Prints history is served by the Chart server, like the Prints subscription above.
            if (!TryGetChannel(message.Market, DataType.Chart, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(HistoryChartRequest message, IDictionary<string, string[]> headers)
        {
            if (message.Market == MajorMarkets.Unknown)
            {
                logger.Error("Could not parse market from symbol: {0}", message);
                return;
            }

            string channelName;
            if (!TryGetChannel(message.Market, DataType.Chart, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(MarketScheduleRequest message, IDictionary<string, string[]> headers)
        {
            string channelName;
            // Schedules are routed to the Level1 server for the market.
            if (!TryGetChannel(message.Market, DataType.Level1, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(TwitterSubscriptionRequest message, IDictionary<string, string[]> headers)
        {
            // Twitter requests carry no market, so routing uses only the news-type map filled from
            // the TWITTER capability.
            var channelName = GetChannelByNewsType(TwitterCapabilityId);

            if (channelName == null)
            {
                logger.Warn("No data server for news type {0} found", TwitterCapabilityId);
                return;
            }

            SendToChannel(channelName, message);
        }

        public void Handle(MarketLevel1SnapshotRequest message, IDictionary<string, string[]> headers)
        {
            string channelName;
            if (!TryGetChannel(message.Market, DataType.Level1, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(ForceUpdateQuoteSnapShot message, IDictionary<string, string[]> headers)
        {
            if (message.Market == MajorMarkets.Unknown)
            {
                logger.Error("Could not parse market from symbol: {0}", message);
                return;
            }

            string channelName;
            // Forced quote snapshot refreshes go to the Level1 server, as Level1 snapshot requests
            // do.
            if (!TryGetChannel(message.Market, DataType.Level1, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }

        public void Handle(AllSymbolsRequest message, IDictionary<string, string[]> headers)
        {
            string channelName;
            // Symbol lists come from the server that announced the S code for the market, or from
            // the market-wide server if none did.
            if (!TryGetChannel(message.Market, DataType.Symbols, out channelName))
            {
                return;
            }
            SendToChannel(channelName, message);
        }
    }
}
