/*
 * Maps a major market, or the market that SymbolUtils.GetMarket finds for a symbol, to the name of
 * that market's connector channel.
 */
using NLog;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Utils
{
    public static class ServerChannelUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static string GetExeConnectorChannel(MajorMarkets market)
        {
            switch (market)
            {
                case MajorMarkets.USMARKET:
                    return "UsConnector";
                case MajorMarkets.VIRTUAL:
                    return "VirtualConnector";
                case MajorMarkets.UTEX:
                    return "UtexConnector";
                case MajorMarkets.UTEXUSDT:
                    return "UtexUsdtConnector";
                case MajorMarkets.USUSDT:
                    return "UsUsdtConnectorChannel";
                case MajorMarkets.USMID:
                    return "UsMidConnectorChannel";
                default:
                    // Unknown and any market not listed yield an empty string rather than an
                    // exception.
                    return string.Empty;
            }
        }

        public static string GetExeConnectorChannel(string symbol)
        {
            var market = SymbolUtils.GetMarket(symbol);
            var channel = GetExeConnectorChannel(market);

            // An empty name is logged as an error but still returned, so callers must check for it
            // themselves.
            if (string.IsNullOrEmpty(channel))
            {
                logger.Error("Cannot build channel name for market {0}", market);
            }

            return channel;
        }
    }
}
