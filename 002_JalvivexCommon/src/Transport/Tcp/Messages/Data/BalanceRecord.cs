/*
 * Protobuf record of one trader's balance in one trading market.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data {
    [ProtoContract]
    public class BalanceRecord {
        /// <summary>
        /// This constructor is protected, so outside code must use the three-argument one.
        /// </summary>
        protected BalanceRecord() { }

        /// <summary>
        /// The id is stored exactly as passed and nothing lowers it here, so callers must lower it
        /// first.
        /// </summary>
        public BalanceRecord(string loweredTraderId, double balance, TradingMarkets market) {
            TraderId = loweredTraderId;
            Balance=balance;
            Market = market;
        }

        [ProtoMember(1)]
        public string TraderId { get; set; }

        [ProtoMember(2)]
        public double Balance { get; set; }

        /// <summary>
        /// Tag 4 follows tag 2, and no member here uses tag 3.
        /// </summary>
        [ProtoMember(4)]
        public TradingMarkets Market { get; set; }

        public override string ToString()
        {
            return string.Format("TraderId={0};Balance={1};Market={2}",TraderId,Balance,Market);
        }
    }
}
