/*
 * Protobuf pairing of a symbol with its PriceSizeTime; ToString throws when PriceSizeTime is null.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class Quote
    {
		[ProtoMember(1)] public string Symbol { get; set; }
        [ProtoMember(2)] public PriceSizeTime PriceSizeTime { get; set; }

		public override string ToString()
		{
			return $"Quote[Symbol={Symbol},PriceSizeTime={PriceSizeTime.ToString()}]";
		}
	}
}
