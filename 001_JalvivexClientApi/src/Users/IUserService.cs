/*
 * Exposes known users as immutable user info, both as a sequence and by user id lookup, with
 * events raised when a user is added or changed.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Users
{
    public interface IUserService
    {
        IEnumerable<ImmutableUserInfo> Users { get; }
        ImmutableUserInfo this[string userId] { get; }

        event Action<ImmutableUserInfo> UserAdded;
        event Action<ImmutableUserInfo> UserChanged;
    }
}
