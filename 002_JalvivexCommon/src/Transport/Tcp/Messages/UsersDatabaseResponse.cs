/*
 * Immutable reply carrying a list of users for a request. Serialization works directly on the
 * private readonly fields. The Users property lazily wraps the list in a read-only view. The
 * result properties report success and throw on any assignment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.UsersDatabaseResponse)]
    public class UsersDatabaseResponse : IResponseMessage
    {
        [ProtoMember(1)]
        private readonly Guid _requestId;

        [ProtoMember(2)]
        private readonly List<ImmutableUserInfo> _users;

        private ReadOnlyCollection<ImmutableUserInfo> _readonlyUsers;

        protected UsersDatabaseResponse() // for serializer
        {
        }

        public UsersDatabaseResponse(Guid requestId, IEnumerable<ImmutableUserInfo> users)
        {
            _requestId = requestId;
            // Copies the input into a new list, so later changes to the caller's sequence do not
            // reach this message. A null input keeps Users null.
            _users = users?.ToList();
        }

        #region Implementation of IResponseMessage

        public Guid RequestId => _requestId;

        /// <summary>
        /// Creates the read-only wrapper on first access and reuses it afterward. This is not
        /// synchronized, so concurrent first reads may each build a wrapper over the same list.
        /// </summary>
        public ReadOnlyCollection<ImmutableUserInfo> Users => _readonlyUsers ?? (_readonlyUsers = _users?.AsReadOnly());

        public RequestResultType ResultType
        {
            get => RequestResultType.Succeded;
            // Any assignment throws, so the result fields cannot be changed after construction.
            set => throw new InvalidOperationException("class is immutable");
        }

        public LocalizedString ResultDescription
        {
            get => null;
            set => throw new InvalidOperationException("class is immutable");
        }

        #endregion
    }
}
