/*
 * Protobuf message giving one trader's destination lists for each trading market.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils.Extensions;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
	[ProtoBufMessage(MessageType.InitialTraderSettings)]
	[ProtoContract]
    public class InitialTraderSettings : ITraderRelated
	{
		[ProtoMember(3)]
		public string TraderId { get; set; }

		[ProtoMember(4)]
		public Dictionary<TradingMarkets, string[]> DestinationList { get; set; }

		/// <summary>
		/// Formats each market as Key:joined-destinations and then joins those entries. A null
		/// DestinationList makes Select throw.
		/// </summary>
		public override string ToString()
		{
            return $"TraderId={TraderId};" +
                   $"DestinationList=" +
                   $@"{DestinationList.Select(dp => $"{dp.Key}:{dp.Value.SafeSurroundAndJoin()}").SafeSurroundAndJoin()}";
		}
	}
}
