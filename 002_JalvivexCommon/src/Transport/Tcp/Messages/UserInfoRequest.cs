/*
 * Requests the information of one user by login, with a RequestId for matching the reply.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.UserInfoRequest)]
    public class UserInfoRequest : IRequestMessage
    {
        /// <summary>
        /// Leaves RequestId as Guid.Empty and Login null. Only the login constructor generates a
        /// new id.
        /// </summary>
        public UserInfoRequest()
        {
        }

        public UserInfoRequest(string login)
        {
            RequestId = Guid.NewGuid();
            Login = login;
        }

        [ProtoMember(1)]
        public Guid RequestId { get; private set; }

        [ProtoMember(2)]
        public string Login { get; private set; }

        public override string ToString()
        {
            return $"RequestId: {RequestId}, Login: {Login}";
        }
    }
}
