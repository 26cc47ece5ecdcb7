/*
 * Generic reply to a request. It holds the RequestId that links it to its request, a result type
 * and an optional localized description. PrepareToTradeResponse and UnprepareToTradeResponse
 * derive from it without adding fields, so they share its three protobuf fields.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <inheritdoc cref="IResponseMessage" />
    [ProtoContract]
    [ProtoBufMessage(MessageType.StandardRequestResponse)]
    public class StandardResponseMessage : IResponseMessage
    {
        #region implementation of IResponseMessage

        /// <inheritdoc />
        [ProtoMember(1)]
        public Guid RequestId { get; set; }

        /// <inheritdoc />
        [ProtoMember(2)]
        public RequestResultType ResultType { get; set; }

        /// <inheritdoc />
        [ProtoMember(3)]
        public LocalizedString ResultDescription { get; set; }

        #endregion

        /// <summary>
        /// A null description prints as an empty value.
        /// </summary>
        public override string ToString() =>
            $"RequestId: {RequestId}, ResultType: {ResultType}, ResultDescription: {ResultDescription}";
    }
}
