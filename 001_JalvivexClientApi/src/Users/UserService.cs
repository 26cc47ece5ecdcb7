/*
 * Exposes the users of a multiple-users provider and turns its id-based added and changed
 * notifications into events that carry the looked-up user info. Events are raised only between
 * Start and Stop. Calling Start twice would attach the handlers twice and raise each event twice.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;

namespace Jalvivex.ClientApi.Users
{
    public class UserService : IUserService
    {
        private readonly MultipleUsersProvider _usersProvider;

        public UserService(MultipleUsersProvider usersProvider)
        {
            _usersProvider = usersProvider;
        }

        public void Start()
        {
            _usersProvider.UserAdded += OnUsersProviderUserAdded;
            _usersProvider.UserChanged += OnUsersProviderUserChanged;
        }

        public void Stop()
        {
            _usersProvider.UserChanged -= OnUsersProviderUserChanged;
            _usersProvider.UserAdded -= OnUsersProviderUserAdded;
        }

        public event Action<ImmutableUserInfo> UserAdded;
        public event Action<ImmutableUserInfo> UserChanged;

        private void OnUsersProviderUserAdded(string userId)
        {
            // Copying the event into a local lets the null check and the call see the same
            // subscriber list, even if a handler detaches in between.
            var raisedEvent = UserAdded;
            if(raisedEvent == null) return;
            raisedEvent(_usersProvider.FindByName(userId));
        }

        private void OnUsersProviderUserChanged(string userId)
        {
            var raisedEvent = UserChanged;
            if(raisedEvent == null) return;
            raisedEvent(_usersProvider.FindByName(userId));
        }

        public IEnumerable<ImmutableUserInfo> Users => _usersProvider.ContainedUsers;
        public ImmutableUserInfo this[string userId] => _usersProvider.FindByName(userId);
    }
}
