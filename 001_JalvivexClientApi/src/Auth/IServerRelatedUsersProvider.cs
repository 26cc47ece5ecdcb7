/*
 * Returns the set of users related to a server within one major market.
 */
using System.Collections.Generic;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Auth
{
    public interface IServerRelatedUsersProvider
    {
        ISet<string> GetRelatedUsers(string serverName, MajorMarkets market);
    }
}
