/*
 * Filtering helpers over any trader-state provider, selecting states by market or by user id; both
 * return lazy sequences evaluated on enumeration.
 */
using Jalvivex.Config.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Risks.TraderState
{
    public static class GenericTraderStateProviderExtensions
    {
        public static IEnumerable<T> GetAllByMarket<T>(this IGenericTraderStateProvider<T> provider,
            MajorMarkets market) where T : IReadonlyTraderState
        {
            return provider.GetAll().Where(sts => sts.Market == market);
        }

        public static IEnumerable<T> GetAllByUserId<T>(this IGenericTraderStateProvider<T> provider,
            params string[] userIds) where T : IReadonlyTraderState
        {
            // A null or empty id list yields an empty sequence rather than every state.
            if (userIds == null || !userIds.Any())
            {
                return Enumerable.Empty<T>();
            }

            // Ids are lowercased for the lookup, while TraderName is compared as stored.
            var map = new HashSet<string>(userIds.Select(u => u.ToLowerInvariant()));
            return provider.GetAll().Where(sts => map.Contains(sts.TraderName));
        }
    }
}
