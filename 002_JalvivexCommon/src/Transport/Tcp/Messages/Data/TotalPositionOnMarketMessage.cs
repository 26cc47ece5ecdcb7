/*
 * Protobuf message with the net quantity of a symbol in one account; Market comes lazily from the
 * base class.
 */
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data.Base;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.TotalPositionOnMarket)]
	public class TotalPositionOnMarketMessage : BaseSymbolRelatedMessage
	{
		[ProtoMember(1)]
		public override string Symbol { get; set; }
		
		[ProtoMember(2)]
		public long Qnty { get; set; }

		[ProtoMember(3)]
		public string Account { get; set; }

		public override string ToString()
		{
			// nameof keeps the labels matched to the property names, for example "Symbol: X, Qnty:
			// 5, Account: A".
			return $"{nameof(Symbol)}: {Symbol}, " +
				   $"{nameof(Qnty)}: {Qnty}, " +
				   $"{nameof(Account)}: {Account}";
		}
	}
}
