/*
 * Controls one chat channel connection: SetCredentials passes login, password, address and port,
 * Start and Stop control the connection, and Status, FailDescription and StatusChanged report its
 * state.
 */
using System;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public interface IJabberChannel
    {
        void SetCredentials(string login, string password, string address, int port);
        void Start();
        LocalizedString FailDescription { get; }
        ServerConnectionStatus Status { get; }
        event EventHandler<StatusChangedEventArgs> StatusChanged;

        void Stop();
    }
}
