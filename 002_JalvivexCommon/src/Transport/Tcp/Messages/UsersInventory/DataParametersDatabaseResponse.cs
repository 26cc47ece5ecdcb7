/*
 * Carries a reply made of the id of the request it answers and a list of data parameter entries,
 * which protobuf-net serializes under tags 1 and 2. ResultType is fixed at success and
 * ResultDescription at null, and both setters throw InvalidOperationException, so this type cannot
 * report a failure. The list is copied on construction and read through a read-only wrapper that
 * is built on first use and then cached.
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
    [ProtoBufMessage(MessageType.DataParametersDatabaseResponse)]
    public class DataParametersDatabaseResponse : IResponseMessage
    {
        [ProtoMember(1)]
        private readonly Guid _requestId;

        [ProtoMember(2)]
        private readonly List<ImmutableDataParameters> _dataParameters;

        private ReadOnlyCollection<ImmutableDataParameters> _readonlyDataParameters;

        protected DataParametersDatabaseResponse()
        {            
        }
        public DataParametersDatabaseResponse(Guid requestId, IEnumerable<ImmutableDataParameters> dataParameters)
        {
            _requestId = requestId;
            // ToList copies the input, so later changes to the caller's sequence do not reach this
            // message; a null input stays null.
            _dataParameters = dataParameters?.ToList();
        }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public Guid RequestId
        {
            get { return _requestId; }
        }

        /// <summary>
        /// Параметры данных
        /// </summary>
        public ReadOnlyCollection<ImmutableDataParameters> DataParameters
        {
            // With a null list this returns null and repeats the check on every call, since
            // nothing gets cached.
            get { return _readonlyDataParameters ?? (_readonlyDataParameters = _dataParameters?.AsReadOnly()); }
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
