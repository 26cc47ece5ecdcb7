using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data
{
    /// <summary>
    /// Reads the markets a server announces among its capabilities.
    /// </summary>
    public static class CapabilitiesHelper
    {
        /// <summary>
        /// A capability that is a market's name (case ignored) gives that market; anything else,
        /// such as "USMARKET:L1" or "Twitter", gives false.
        /// </summary>
        public static bool TryGetMarket(string capability, out MajorMarkets market)
        {
            market = Enum.GetValues<MajorMarkets>().FirstOrDefault(m => m != MajorMarkets.Unknown && string.Equals(m.ToString(), capability, StringComparison.OrdinalIgnoreCase));
            return market != MajorMarkets.Unknown;
        }

        public static IEnumerable<MajorMarkets> GetMarkets(IEnumerable<string> capabilities)
        {
            var markets = new List<MajorMarkets>();
            foreach (var capability in capabilities ?? Enumerable.Empty<string>())
            {
                if (TryGetMarket(capability, out var market))
                    markets.Add(market);
            }
            return markets;
        }
    }
}
