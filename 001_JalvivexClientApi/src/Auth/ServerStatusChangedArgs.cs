/*
 * Event data for a change in a server's connection status. It carries the server name, the new
 * status, a capability list and the channel name. All four values are set once in the constructor
 * and are read-only, and the list is stored as the reference passed in.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Auth;

namespace Jalvivex.ClientApi.Auth
{
    public class ServerStatusChangedArgs : EventArgs
    {
        public ServerStatusChangedArgs(string serverName, ServerConnectionStatus status,
                                       IList<string> capabilities, string serverChannelName)
        {
            ServerName = serverName;
            Status = status;
            Capabilities = capabilities;
            ServerChannelName = serverChannelName;
        }

        public string ServerName
        {
            get;
        }

        public ServerConnectionStatus Status
        {
            get;
        }

        public IList<string> Capabilities
        {
            get;
        }

        public string ServerChannelName { get; }
    }
}
