/*
 * Protobuf request for chart bars of one symbol at a given interval between BeginTime and EndTime,
 * made for a user login. No constructor sets RequestId, so it stays Guid.Empty unless the sender
 * assigns it.
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.HistoryChartRequest)]
    [ProtoContract]
    public class HistoryChartRequest : BaseSymbolRelatedMessage, IRequestMessage
    {
        [ProtoMember(1)]
        public override string Symbol { get; set; }
        [ProtoMember(2)]
        public ChartIntervals Interval { get; set; }
        [ProtoMember(3)]
        public string UserLogin { get; set; }
        [ProtoMember(4)]
        public DateTime BeginTime { get; set; }
        [ProtoMember(5)]
        public DateTime EndTime { get; set; }
        [ProtoMember(6)]
        public Guid RequestId { get; set; }

        public override string ToString() { return $"Symbol: {Symbol}, Interval: {Interval}, UserLogin: {UserLogin}, BeginTime: {BeginTime}, EndTime: {EndTime}, RequestId: {RequestId}"; }
    }
}
