/*
 * Requests the users database with a Restart flag and a new random RequestId, which is used to
 * match the reply.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.UsersDatabaseRequest)]
    public class UsersDatabaseRequest : IRequestMessage
    {
        /// <summary>
        /// Leaves the id empty. The public constructor chains to this one before it assigns a new
        /// id and the flag.
        /// </summary>
        protected UsersDatabaseRequest() // for serializer
        {
        }

        public UsersDatabaseRequest(bool restart)
            : this()
        {
            RequestId = Guid.NewGuid();
            Restart = restart;
        }

        [ProtoMember(1)]
        public Guid RequestId { get; private set; }

        [ProtoMember(2)]
        public bool Restart { get; private set; }

        public override string ToString()
        {
            return $"RequestId: {RequestId}, Restart: {Restart}";
        }
    }
}
