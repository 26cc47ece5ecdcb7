using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Utils;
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
            market = MarketsUtils.ParseMajorMarket(capability);
            return market != MajorMarkets.Unknown;
        }

        public static IEnumerable<MajorMarkets> GetMarkets(IEnumerable<string> capabilities)
        {
            return (capabilities ?? Enumerable.Empty<string>()).Select(MarketsUtils.ParseMajorMarket).Where(m => m != MajorMarkets.Unknown).ToList();
        }
    }
}
