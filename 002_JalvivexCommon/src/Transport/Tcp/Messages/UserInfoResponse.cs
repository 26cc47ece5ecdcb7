/*
 * Immutable reply that carries one user's info and the id of the request it answers. Only
 * RequestId and User go over the wire. The result always reads as succeeded with no description.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.UserInfoResponse)]
    public class UserInfoResponse : IResponseMessage
    {
        protected UserInfoResponse() // for serializer
        {
        }

        [ProtoMember(1)]
        public Guid RequestId { get; private set; }

        [ProtoMember(2)]
        public ImmutableUserInfo User { get; private set; }

        public UserInfoResponse(Guid requestId, ImmutableUserInfo user)
        {
            RequestId = requestId;
            User = user;
        }

        #region Implementation of IResponseMessage

        public RequestResultType ResultType
        {
            get => RequestResultType.Succeded;
            // Assigning either result property throws InvalidOperationException, so code that
            // fills IResponseMessage results generically cannot be used with this type.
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
