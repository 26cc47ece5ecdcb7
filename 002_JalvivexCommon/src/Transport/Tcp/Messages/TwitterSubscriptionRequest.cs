/*
 * Turns the tweet feed for one symbol on or off. Subscribe set to true asks to subscribe, and
 * false asks to unsubscribe.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.TwitterSubscriptionRequest)]
    public class TwitterSubscriptionRequest
    {
        [ProtoMember(1)]
        public string Symbol { get; set; }

        [ProtoMember(2)]
        public bool Subscribe { get; set; }

        /// <summary>
        /// Uses nameof, so the labels follow property renames.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Symbol)}: {Symbol}, {nameof(Subscribe)}: {Subscribe}";
        }
    }
}
