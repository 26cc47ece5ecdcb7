/*
 * Contract for reading the current user, their login and their manager parameters. Most members
 * block, as the Sync suffix shows, while GetUserAsync returns a task instead. Find and Get forms
 * exist side by side, and ManagerParametersChanged reports new manager parameters.
 */
using System;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Auth
{
    public interface ICurrentUserService
    {
        ImmutableUserInfo FindCurrentUserSync();
        ImmutableUserInfo GetCurrentUserSync();
        /// <summary>
        /// Throws when the user is unknown; callers treat false as not allowed.
        /// </summary>
        bool IsManagerOrFailSync();
        bool IsManagerSync();
        bool IsSupermanagerSync();
        ImmutableManagerParameters FindManagerParameters();
        string FindLoginSync(TimeSpan? timeout = null);
        string GetLoginOrFailSync();
        Task<ImmutableUserInfo> GetUserAsync();

        event Action<ImmutableManagerParameters> ManagerParametersChanged;
    }
}
