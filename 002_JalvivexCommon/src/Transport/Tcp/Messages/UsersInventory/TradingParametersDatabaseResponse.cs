/*
 * Carries a reply made of the id of the request it answers and a list of trading parameter
 * entries, which protobuf-net serializes under tags 1 and 2. The result code is fixed at success
 * with no description, and both setters throw InvalidOperationException, so the type cannot carry
 * a failure. The list is copied when the object is built and read through a cached read-only
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.UsersInventory
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.TradingParametersDatabaseResponse)]
    public class TradingParametersDatabaseResponse : IResponseMessage
    {
        [ProtoMember(1)]
        private readonly Guid _requestId;

        [ProtoMember(2)]
        private readonly List<ImmutableTradingParameters> _tradingParameters;

        private ReadOnlyCollection<ImmutableTradingParameters> _readonlyTradingParameters;

        protected TradingParametersDatabaseResponse()
        {            
        }

        /// <summary>
        /// The request id is taken as given rather than generated, so the caller passes the id of
        /// the request being answered.
        /// </summary>
        public TradingParametersDatabaseResponse(Guid requestId, IEnumerable<ImmutableTradingParameters> tradingParameters)
        {
            _requestId = requestId;
            _tradingParameters = tradingParameters?.ToList();
        }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public Guid RequestId
        {
            get { return _requestId; }
        }

        /// <summary>
        /// Торговые параметры
        /// </summary>
        public ReadOnlyCollection<ImmutableTradingParameters> TradingParameters
        {
            // The wrapper is built once; with a null list this returns null every time.
            get { return _readonlyTradingParameters ?? (_readonlyTradingParameters = _tradingParameters?.AsReadOnly()); }
        }

        /// <summary>
        /// Код результата
        /// </summary>
        public RequestResultType ResultType
        {
            get { return RequestResultType.Succeded; }
            set { throw new InvalidOperationException("class is immutable"); }
        }

        /// <summary>
        /// Описание кода результата
        /// </summary>
        public LocalizedString ResultDescription
        {
            get { return null; }
            set { throw new InvalidOperationException("class is immutable"); }
        }
    }
}
