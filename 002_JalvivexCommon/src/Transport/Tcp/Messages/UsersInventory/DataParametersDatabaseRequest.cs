/*
 * Requests data parameters of one trading mode for a set of users, identified by login. Like
 * UsersDatabaseResponse, it keeps its state in private readonly fields that the serializer reads
 * and writes. It exposes the logins through a lazily created read-only view. Its public
 * constructor generates a new RequestId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.DataParametersDatabaseRequest)]
    public class DataParametersDatabaseRequest : IRequestMessage
    {
        [ProtoMember(1)]
        private readonly Guid _requestId;

        [ProtoMember(2)]
        private readonly List<string> _logins;

        [ProtoMember(3)]
        private readonly TradingMode _mode;

        private ReadOnlyCollection<string> _readonlyLogins;

        protected DataParametersDatabaseRequest() // for serializer
        {
        }

        /// <summary>
        ///     Constructor for getting parameters of the specified trading <paramref name="mode" /> for the selected users
        /// </summary>
        /// <param name="logins">Users list</param>
        /// <param name="mode">Trading mode</param>
        public DataParametersDatabaseRequest(IEnumerable<string> logins, TradingMode mode)
        {
            _requestId = Guid.NewGuid();
            // Copies the logins into a new list. A null argument leaves Logins null rather than
            // empty.
            _logins = logins?.ToList();
            _mode = mode;
        }

        public Guid RequestId => _requestId;

        /// <summary>
        /// Builds the wrapper once and caches it. The underlying list is never exposed for
        /// modification.
        /// </summary>
        public ReadOnlyCollection<string> Logins => _readonlyLogins ?? (_readonlyLogins = _logins?.AsReadOnly());

        public TradingMode Mode => _mode;

        public override string ToString()
        {
            // Null Logins print as an empty list. For example, logins "a" and "b" print as
            // "Logins: a, b".
            return $"RequestId: {RequestId}, Logins: {string.Join(", ", Logins ?? Enumerable.Empty<string>())}, Mode: {Mode}";
        }
    }
}
