/*
 * Gets and sets the default order destination string for each major market.
 */
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Exec
{
    public interface IDefaultDestinationProvider
    {
        string GetDefaultDestination(MajorMarkets market);
        void SetDefaultDestination(MajorMarkets market, string destination);
    }
}
