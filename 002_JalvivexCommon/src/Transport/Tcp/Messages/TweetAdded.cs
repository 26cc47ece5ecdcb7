/*
 * Announces a new tweet with its id, the symbols it concerns, its text, its author's name, login
 * and avatar, and its creation time, as protobuf fields 1 to 7.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.TweetAdd)]
    public class TweetAdded
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string[] Symbols { get; set; }

        [ProtoMember(3)]
        public string Text { get; set; }

        [ProtoMember(4)]
        public string UserName { get; set; }

        [ProtoMember(5)]
        public string UserLogin { get; set; }

        [ProtoMember(6)]
        public string UserAvatar { get; set; }

        [ProtoMember(7)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Symbols are joined with spaces. A null array is treated as empty, so ToString does not
        /// throw, and other null strings print as empty values.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(Symbols)}: {string.Join(" ", Symbols ?? new string[0])}, {nameof(Text)}: {Text}, {nameof(UserName)}: {UserName}, {nameof(UserLogin)}: {UserLogin}, {nameof(UserAvatar)}: {UserAvatar}, {nameof(CreationDate)}: {CreationDate}";
        }
    }
}
