/*
 * Event data wrapping a ConnectionFailure for a user-kicked event; the value is fixed at
 * construction.
 */
using Jalvivex.Common.Transport.Tcp.Messages;
using System;

namespace Jalvivex.ClientApi.Auth
{
    public class UserKickedEventArgs : EventArgs
    {
        public UserKickedEventArgs(ConnectionFailure connectionFailure)
        {
            ConnectionFailure = connectionFailure;
        }

        public ConnectionFailure ConnectionFailure { get; }
    }
}
