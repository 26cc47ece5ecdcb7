/*
 * Asks for the trading parameters of a set of logins in a given trading mode, with a flag for
 * whether inactive records are included; protobuf-net serializes the four private fields under
 * tags 1 to 4. The public constructor creates a new request id and copies the logins. Logins
 * exposes them through a read-only wrapper that is built on first use.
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
    [ProtoBufMessage(MessageType.TradingParametersDatabaseRequest)]
    public class TradingParametersDatabaseRequest : IRequestMessage
    {
        [ProtoMember(1)]
        private readonly Guid _requestId;

        [ProtoMember(2)]
        private readonly List<string> _logins;

        [ProtoMember(3)]
        private readonly TradingMode _mode;

        [ProtoMember(4)]
        private readonly bool _forcedInactiveParameters;

        private ReadOnlyCollection<string> _readonlyLogins;

        protected TradingParametersDatabaseRequest()
        {
        }

        public TradingParametersDatabaseRequest(IEnumerable<string> logins, TradingMode mode, bool forcedInactiveParameters)
        {
            // Each new request gets its own Guid, so two requests built with the same arguments
            // still carry different ids.
            _requestId = Guid.NewGuid();
            _logins = logins?.ToList();
            _mode = mode;
            _forcedInactiveParameters = forcedInactiveParameters;
        }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public Guid RequestId
        {
            get { return _requestId; }
        }

        /// <summary>
        /// Логины
        /// </summary>
        public ReadOnlyCollection<string> Logins
        {
            // The wrapper is built once and cached; a null list returns null and is checked again
            // on every call.
            get { return _readonlyLogins ?? (_readonlyLogins = _logins?.AsReadOnly()); }
        }

        /// <summary>
        /// Режим торговли
        /// </summary>
        public TradingMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// получать ли неактивные записи
        /// </summary>
        public bool ForcedInactiveParameters
        {
            get { return _forcedInactiveParameters; }
        }

        public override string ToString()
        {
            // A null Logins is written as an empty list.
            return $"RequestId: {RequestId}, Logins: {string.Join(", ", Logins ?? Enumerable.Empty<string>())}, Mode: {Mode}, ForcedInactiveParameters: {ForcedInactiveParameters}";
        }
    }
}
