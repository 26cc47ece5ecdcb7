/*
 * Protobuf message bundling destination lists per major market with lists of executions, orders,
 * positions and the users with own accounts.
 */
using System.Collections.Generic;
using Jalvivex.Config.Enums;
using ProtoBuf;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    [ProtoBufMessage(MessageType.InitialData)]
	[ProtoContract]
	public class InitialData : IInitialData
	{
		/// <summary>
		/// Market and TradingDate have no ProtoMember attribute, so a deserialized instance does
		/// not receive the sender's values for them.
		/// </summary>
		public MajorMarkets Market {get; set; }
		public Time.Date TradingDate { get; set; }

		[ProtoMember(1)]
		public Dictionary<MajorMarkets, string[]> DestinationList { get; set; }
		[ProtoMember(2)]
		public List<Execution> TradeList { get; set; }
		[ProtoMember(3)]
		public List<Order> OrderList { get; set; }
		[ProtoMember(4)]
		public List<TotalPositionOnMarketMessage> PositionList { get; set; }

		[ProtoMember(5)]
		public List<string> UsersWithOwnAccounts { get; set; }
	}
}
