/*
 * Protobuf request for one major market's schedule from BeginTime onward. The RequestId has no
 * default here, so the sender must set it.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Config.Enums;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.MarketScheduleRequest)]
    [ProtoContract]
    public class MarketScheduleRequest
    {
        [ProtoMember(1)]
        public MajorMarkets Market { get; set; }
        [ProtoMember(2)]
        public DateTime BeginTime { get; set; }
        ///<summary> null means till future </summary>
        [ProtoMember(3)]
        public DateTime? EndTime { get; set; }
        [ProtoMember(4)]
        public Guid RequestId { get; set; }


        /// <summary>
        /// When EndTime is null it prints as empty text, because string interpolation turns a null
        /// nullable value into an empty string.
        /// </summary>
        public override string ToString() { return $"Market: {Market}, BeginTime: {BeginTime}, EndTime: {EndTime}, RequestId: {RequestId}"; }
    }
}
