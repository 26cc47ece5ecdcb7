/*
 * Protobuf reply to a history chart request, marked PackableMessage. It carries the bars for a
 * symbol, the user login and RequestId that tie it to the request, a data result type, and an
 * overall result type.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.HistoryChartResponse)]
    [ProtoContract]
    [PackableMessage]
    public class HistoryChartResponse : BaseSymbolRelatedMessage, IResponseMessage
    {
        [ProtoMember(1)]
        public List<BarChart> Bars { get; set; }
        [ProtoMember(2)]
        public string UserLogin { get; set; }
        [ProtoMember(3)]
        public Guid RequestId { get; set; }
        [ProtoMember(4)]
        public override string Symbol { get; set; }
        [ProtoMember(5)]
        public DataResultType DataResultType { get; set; }
        [ProtoMember(6)]
        public RequestResultType ResultType { get; set; }

        /// <summary>
        /// This property has no ProtoMember attribute, so it is not serialized, and the receiver
        /// does not get the sender's value.
        /// </summary>
        public LocalizedString ResultDescription { get; set; } = null;

        /// <summary>
        /// Prints only the bar count, treating a null list as zero, so log lines stay short even
        /// for large replies.
        /// </summary>
        public override string ToString() { return $"Bars: {Bars?.Count ?? 0}, UserLogin: {UserLogin}, RequestId: {RequestId}, Symbol: {Symbol}, DataResultType: {DataResultType}, ResultType: {ResultType}, ResultDescription: {ResultDescription}"; }
    }
}
