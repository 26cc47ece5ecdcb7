/*
 * Builds bus headers for messages that arrive from a channel and reuses them. HeadersCache keeps a
 * three-level lookup keyed by channel name, market and trader id. It calls HeadersExtractor only
 * the first time a key is seen, and later messages with the same key get the very same dictionary
 * instance. HeadersExtractor always adds "from" with the channel name, and adds "market" and
 * "trader" when the message implements the matching interface.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    public class HeadersCache
    {
        private readonly Dictionary<string, Dictionary<MajorMarkets, Dictionary<string, IDictionary<string, string[]>>>> _cache;

        public HeadersCache()
        {
            _cache = new Dictionary<string, Dictionary<MajorMarkets, Dictionary<string, IDictionary<string, string[]>>>>();;
        }

        public IDictionary<string, string[]> Get(string channelName, Object message)
        {
            Dictionary<MajorMarkets, Dictionary<string, IDictionary<string, string[]>>> byChannel;
            if (!_cache.TryGetValue(channelName, out byChannel))
            {
                byChannel = new Dictionary<MajorMarkets, Dictionary<string, IDictionary<string, string[]>>>();
                _cache.Add(channelName, byChannel);
            }

            // Messages without a market share the Unknown slot, and messages without a trader
            // share the empty-string slot.
            var market = (message as IMarketRelated)?.Market ?? MajorMarkets.Unknown;

            Dictionary<string, IDictionary<string, string[]>> byMarket;
            if (!byChannel.TryGetValue(market, out byMarket))
            {
                byMarket = new Dictionary<string, IDictionary<string, string[]>>();
                byChannel.Add(market, byMarket);
            }

            var trader = (message as ITraderRelated)?.TraderId ?? String.Empty;

            IDictionary<string, string[]> headers;
            // The stored headers come from whichever message first filled the slot, so a message
            // with no market and one whose market is Unknown share an entry. Because the instance
            // is shared, changing it alters the headers of later messages too. Example: channel
            // "A", a market whose integer value is 3 and trader "T1" give
            // {"from":["A"],"market":["3"],"trader":["T1"]}.
            if (!byMarket.TryGetValue(trader, out headers))
            {
                headers = HeadersExtractor.ExtractHeaders(message, channelName);
                byMarket.Add(trader, headers);
            }

            return headers;
        }
    }

    public static class HeadersExtractor
    {
        public static IDictionary<string, string[]> ExtractHeaders(object message, string channelName)
        {
            IDictionary<string, string[]> headers = new Dictionary<string, string[]>
                                                      {
                                                          {"from", new[] {channelName}}
                                                      };

            var marketRelated = message as IMarketRelated;
            if (marketRelated != null)
            {
                // The market is written as the enum's integer value, not as its name.
                headers["market"] = new[] { ((int)marketRelated.Market).ToString() };
            }

            var traderRelated = message as ITraderRelated;
            if (traderRelated != null)
            {
                headers["trader"] = new[] { traderRelated.TraderId };
            }

            return headers;
        }
    }
}
