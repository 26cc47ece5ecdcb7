/*
 * Loads a managed user's info asynchronously, finds the logins under a manager, and raises events
 * when the current user logs in, a user is added, or manager parameters change.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Users
{
    public interface IUsersProvider
    {
        /// <summary>
        /// Because onResponse defaults to null, a caller can start the load without supplying a
        /// callback.
        /// </summary>
        void LoadManagedUserAsync(string managedLogin, Action<UserInfoResponse> onResponse = null);
        ICollection<string> FindManagedUsers(string managerName);

        event Action<ImmutableUserInfo> CurrentUserLoggedIn;
        event Action<string> UserAdded;
        event Action<ImmutableManagerParameters> ManagerChanged;
    }

    /// <summary>
    /// Delegate shape for receiving a batch of managed logins as one string array.
    /// </summary>
    public delegate void ManagedLoginsArrivedDelegate(string[] managedLogins);
}
