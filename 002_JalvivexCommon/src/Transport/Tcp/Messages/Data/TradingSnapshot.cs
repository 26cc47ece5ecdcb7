/*
 * Packs a trader's executions, orders and positions into one protobuf message. The parameterless
 * constructor starts with empty lists. The other clones each input item, so later changes to the
 * source objects do not reach the snapshot. FindTraderId takes the first item's TraderId, looking
 * at orders, then positions, then executions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	[ProtoBufMessage(MessageType.TradingSnapshot)]
	[PackableMessage]
	public class TradingSnapshot
	{
		[ProtoMember(1)] public List<Execution> Executions { get; set; }
		[ProtoMember(2)] public List<Order> Orders { get; set; }
		[ProtoMember(3)] public List<Position> Positions { get; set; }
        
        public TradingSnapshot()
		{
			Executions = new List<Execution>();
			Orders = new List<Order>();
			Positions = new List<Position>();
		}

		public TradingSnapshot(IEnumerable<IReadonlyOrder> orders, IEnumerable<IReadonlyExecution> executions, IEnumerable<IReadonlyPosition> positions)
        {
			// Cloning is important because we dont want to let new-created messages inside this object accidently mutate
			// Also it makes this type mutalbe, which is required for protobuf decoding
            Executions = executions.Select(e => e.Clone()).ToList();
			Orders = orders.Select(o => o.Clone()).ToList();
			Positions = positions.Select(p => p.Clone()).ToList();
        }
		
		public string FindTraderId()
		{
			// ?? tests the returned value, so a first order with a null TraderId falls through to
			// positions; the result is null when all lists are empty.
			return GetTraderId(Orders) ?? GetTraderId(Positions) ?? GetTraderId(Executions);
		}

		private static string GetTraderId<T>(IList<T> list) where T : ITraderRelated
		{
			// A null list counts as empty, since the public setters can assign null.
			if (list == null || list.Count <= 0)
				return null;
			return list[0].TraderId;
		}

		public override string ToString()
		{
			return $"{nameof(Positions)}: {Positions.Count}, {nameof(Orders)}: {Orders.Count}, {nameof(Executions)}: {Executions.Count}";
		}
	}
}
