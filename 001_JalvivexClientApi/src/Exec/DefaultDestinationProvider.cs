using System.Collections.Concurrent;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Exec
{
    /// <summary>
    /// Default destinations held in memory; null for a market that has none.
    /// </summary>
    public class DefaultDestinationProvider : IDefaultDestinationProvider
    {
        private readonly ConcurrentDictionary<MajorMarkets, string> destinations = new ConcurrentDictionary<MajorMarkets, string>();

        public string GetDefaultDestination(MajorMarkets market)
        {
            return destinations.TryGetValue(market, out var destination) ? destination : null;
        }

        public void SetDefaultDestination(MajorMarkets market, string destination)
        {
            destinations[market] = destination;
        }
    }
}
