using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    ///     Request to reset executor balance for trader by specified market
    /// </summary>
    [ProtoContract]
    [ProtoBufMessage(MessageType.ResetExecution)]
    public class ResetExecution
    {
        /// <summary>
        /// The market whose balance is reset; the message names no trader, so the receiver has to
        /// know which one.
        /// </summary>
        [ProtoMember(1)]
        public MajorMarkets Market { get; set; }
    }
}
