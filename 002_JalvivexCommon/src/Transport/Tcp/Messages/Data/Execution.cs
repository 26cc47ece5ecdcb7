/*
 * Carries one execution of an order as a protobuf message: quantity, price, time, side, fees and
 * the identifiers linking it to the order, trader, segment and exchange order. Stored fields carry
 * explicit ProtoMember tags. SignedQty, AllDraftFees, UniqueKeyInSameDate and Time are computed on
 * read and are not serialized. There are two text forms: a labelled one and a delimiter-joined
 * record built by ToString(splitter).
 */
using System;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoBufMessage(MessageType.Execution)]
    [ProtoContract]
    [BusOptional]
    public class Execution : BaseSymbolRelatedMessage, IReadonlyExecution, Jalvivex.Common.Domain.ISegmentMarketAndTraderRelated
    {
        /// <summary>
        /// Gives a new Execution a non-null DraftExchangeFees to sum. AllDraftFees still checks for
        /// null in case the property is replaced later.
        /// </summary>
        public Execution()
        {
            DraftExchFees = new DraftExchangeFees();
        }

        [ProtoMember(1)]
        public String Id { get; set; }

        [ProtoMember(2)]
        public override String Symbol { get; set; }

        [ProtoMember(3)]
        public Side Side { get; set; }

        [ProtoMember(4)]
        public string Destination { get; set; }

        /// <summary>
        /// Tags jump from 4 to 7. In protobuf the tag number, not the declaration order, identifies
        /// a field, so renumbering or reusing a tag breaks reading of data written with the old
        /// numbers.
        /// </summary>
        [ProtoMember(7)]
        public long ExecutedQty { get; set; }

        [ProtoMember(8)]
        public double ExecutedPrice { get; set; }

        [ProtoMember(9)]
        public DateTime ExecutionTime { get; set; }

        [ProtoMember(10)]
        public OrderType OrderType { get; set; }

        [ProtoMember(11)]
        public String TraderId { get; set; }

        [ProtoMember(12)]
        public DraftExchangeFees DraftExchFees { get; set; }

        [ProtoMember(13)]
        public MajorMarkets ListingExchange { get; set; }

        [ProtoMember(14)]
        public Currencies Currency { get; set; }

        [ProtoMember(15)]
        public Double PriceIncrement { get; set; }

        [ProtoMember(16)]
        public Double StepPrice { get; set; }

        [ProtoMember(17)]
        public String ExecutionId { get; set; }	
	
        [ProtoMember(18)]
        public Guid SegmentId { get; set; }	
	
        /// <summary>
        /// Summary of all draft fees for default exchange
        /// </summary>
        public double AllDraftFees => DraftExchFees == null ? Comission : Comission + DraftExchFees.Sum;

        /// <summary>
        /// Positive for Buy and negated for every other Side value. For example, ExecutedQty 100
        /// gives 100 on Buy and -100 otherwise, so summing SignedQty over executions nets them into
        /// a position.
        /// </summary>
        public long SignedQty
        {
            get
            {
                return Side == Side.Buy ? ExecutedQty : -1*ExecutedQty;
            }
        }

        [ProtoMember(19)]
        public double Comission { get; set; }

        /// <summary>
        /// Nullable, so a missing fee is distinct from a zero fee. Both ToString forms print NULL
        /// when it has no value.
        /// </summary>
        [ProtoMember(20)]
        public double? ExchangeFee { get; set; }

        [ProtoMember(21)]
        public string LiquidityFlag { get; set; }


        [ProtoMember(22)]
        public Guid ExchangeOrderId { get; set; }

        /// <summary>
        /// ExecutionTime is printed as HH:mm:ss only, so the date does not appear. Null strings
        /// such as Id concatenate as empty text.
        /// </summary>
        public override String ToString()
        {
            return String.Format("[ExecTime={0:HH:mm:ss}, ", ExecutionTime) +
                                 "OrderID=" + Id +
                                 ", TraderId=" + TraderId +
                                 ", Symbol=" + Symbol + ", " +
								 String.Format("Side={0}, ", Side) +
                                 String.Format("ExecQty={0}, ", ExecutedQty) +
                                 String.Format("ExecPrice={0}, ", ExecutedPrice) +
                                 "LiqFlag="+LiquidityFlag+", "+
                                 "ExchangeFee="+ (ExchangeFee?.ToString() ?? "NULL")+", "+
                                 String.Format("OrderType={0}, ", OrderType) +
                                 "Destination=" + Destination +
                                 ", ExecutionId=" + ExecutionId + ", " +
                                 String.Format("ExchangeOrderID = {0}]", ExchangeOrderId);
        }

        /// <summary>
        /// Placeholder {2} is the splitter. Items 4, 5, 6 and 9 are pre-formatted with a trailing
        /// splitter, which is why no {2} follows them. Field order is: time (yyyyMMddHHmmss), Id,
        /// Symbol, Side, ExecutedQty, ExecutedPrice, LiquidityFlag, ExchangeFee, OrderType,
        /// Destination, ExecutionId, ExchangeOrderId. With splitter "," this gives 12 fields joined
        /// by 11 commas.
        /// </summary>
        public string ToString(string splitter)
        {
            return String.Format("{0:yyyyMMddHHmmss}{2}" +
                                 "{1}" + 
                                 "{2}" +
                                 "{3}" +
                                 "{2}" +
                                 "{4}" +
                                 "{5}" +
                                 "{6}" +
                                 "{7}" +
                                 "{2}" +
                                 "{8}" +
                                 "{2}" +
                                 "{9}" +
                                 "{10}" +
                                 "{2}" +
                                 "{11}" +
                                 "{2}" +
                                 "{12}", 
                                 ExecutionTime,                                  
                                 Id,                                 
                                 splitter,                                 
                                 Symbol,                                 
                                 String.Format("{0}{1}", Side, splitter),                                 
                                 String.Format("{0}{1}", ExecutedQty, splitter),
                                 String.Format("{0}{1}", ExecutedPrice, splitter),                                 
                                 LiquidityFlag,
                                 ExchangeFee == null ? "NULL" : ExchangeFee.ToString(),
                                 String.Format("{0}{1}", OrderType, splitter),
                                 Destination,                                 
                                 ExecutionId,
                                 String.Format("{0}",ExchangeOrderId));
        }

        /// <summary>
        /// Shallow copy: the clone and the original reference the same DraftExchangeFees object, so
        /// fee changes made through one are visible in the other.
        /// </summary>
        public Execution Clone()
        {
            return (Execution)MemberwiseClone();
        }

        /// <summary>
        /// Joins ExecutionId with ExecutionTime in the round-trip "O" format, which keeps full
        /// precision and DateTime kind. Two executions with the same ExecutionId at different times
        /// therefore get different keys.
        /// </summary>
        public string UniqueKeyInSameDate => ExecutionId + "|" + ExecutionTime.ToString("O");
        /// <summary>
        /// Exposes ExecutionTime under the name Time; it has no tag and is not serialized.
        /// </summary>
        public DateTime Time => ExecutionTime;
    }
}
