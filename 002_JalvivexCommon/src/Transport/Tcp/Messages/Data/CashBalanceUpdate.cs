/*
 * Protobuf message, marked BusOptional, that batches a list of balance records into a single
 * update.
 */
using System.Collections.Generic;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data {
    [ProtoContract]
    [ProtoBufMessage(MessageType.CashBalanceUpdate)]
    [BusOptional]
    public class CashBalanceUpdate {
        /// <summary>
        /// This constructor is protected, so outside code must supply a list.
        /// </summary>
        protected CashBalanceUpdate() { }

        public CashBalanceUpdate(List<BalanceRecord> balances) {
            // The caller's list itself is stored, not a copy, so later edits to that list change
            // this message.
            Balances = balances;
        }

        [ProtoMember(1)]
        public List<BalanceRecord> Balances { get; set; }
    }

}
