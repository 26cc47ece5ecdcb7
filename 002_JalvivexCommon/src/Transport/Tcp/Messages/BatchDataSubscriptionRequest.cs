/*
 * Protobuf request that carries two symbol lists, L1List and L2List, under a request id that is
 * generated when the object is constructed.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoContract]
    [ProtoBufMessage(MessageType.BatchDataSubscriptionRequest)]
    public class BatchDataSubscriptionRequest : IRequestMessage
    {
        /// <summary>
        /// Neither list is created by the constructor, so both stay null until a caller or the
        /// deserializer assigns them.
        /// </summary>
        [ProtoMember(1)]
        public List<string> L1List { get; set; }
        [ProtoMember(2)]
        public List<string> L2List { get; set; }
        /// <summary>
        /// Only code inside the class, such as the constructor, can assign this setter.
        /// </summary>
        [ProtoMember(3)]
        public Guid RequestId { get; private set; }

        public BatchDataSubscriptionRequest()
        {
            RequestId = Guid.NewGuid();
        }
    }
}
