/*
 * Declares a client-side view over several server connections. One call sets the authentication
 * server address and port, and another waits up to a timeout for all logins and reports the
 * outcome as a bool. Status, failure description and info properties report each server's state,
 * and events announce status changes and a kick of the current user.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Auth
{
    public interface IServersMultiplexor
    {
        LocalizedString SetAuthenticationServer(string serverAddress, int port);

        bool WaitAllLoggedIn(int timeout);

        ServerConnectionStatus ServerManagerStatus { get; }
        ServerConnectionStatus FilterServerStatus { get; }
        ServerConnectionStatus MessagingServerStatus { get; }
        ServerConnectionStatus DataServerStatus { get; }
        ServerConnectionStatus ExecutionServerStatus { get; }

        LocalizedString ServerManagerFailDescription { get; }
        LocalizedString FilterServerFailDescription { get; }
        LocalizedString MessagingServerFailDescription { get; }
        LocalizedString ExecutionServerFailDescription { get; }
        LocalizedString DataServerFailDescription { get; }

        event EventHandler<UserKickedEventArgs> CurrentUserKicked;
        event EventHandler<ServerStatusChangedArgs> ServerStatusChanged;

        /// <summary>
        /// Execution and data servers come back as collections of status infos, while the server
        /// manager, filter and messaging servers each expose a single read-only info.
        /// </summary>
        ReadOnlyCollection<ServerStatusInfo> ExecutionServerInfos { get; }
        ReadOnlyCollection<ServerStatusInfo> DataServerInfos { get; }
        ReadOnlyServerInfo ServerManagerInfo { get; }

        ReadOnlyServerInfo FilterServerInfo { get; }

        ReadOnlyServerInfo MessagingServerInfo { get; }
    }
}
