/*
 * Announces that a tweet was removed. The tweet is identified only by its Id string, the same kind
 * of id that TweetAdded carries.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.TweetDelete)]
    public class TweetDeleted
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }
    }
}
