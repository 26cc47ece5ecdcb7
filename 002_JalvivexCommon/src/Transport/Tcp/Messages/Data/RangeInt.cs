/*
 * Protobuf-serialized integer pair, with From as field 1 and To as field 2.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public struct RangeInt
	{
		[ProtoMember(1)]
		public int From { get; set; }
		[ProtoMember(2)]
		public int To { get; set; }
	}
}
