/*
 * Contract linking execution server logins with markets and users: markets per server login,
 * server logins per major market, a server name per user and segment, and users per server, plus
 * refresh and change events.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientApi.Users;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Auth
{
    public interface IExecutionServerNamesProvider
    {
        string[] GetMarkets(string serverLogin);

        string[] FindRelatedExecutionServerLogins(MajorMarkets market);

        event EventHandler<ExecutionServersRefreshedEventArgs> ExecutionServersRefreshed;

        event EventHandler<ExecutionServerInfoArgs> ExecutionServerChanged;

        string FindServerName(string userName, Guid segmentId);
        IEnumerable<string> GetServerUsers(string serverName);
    }
}
