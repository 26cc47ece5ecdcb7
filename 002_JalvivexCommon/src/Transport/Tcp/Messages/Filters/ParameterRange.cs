/*
 * Protobuf struct holding a decimal From bound and To bound for one filter parameter.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Filters
{
	[ProtoContract]
	public struct ParameterRange
	{
		[ProtoMember(1)]
		public decimal From { get; set; }
		[ProtoMember(2)]
		public decimal To { get; set; }
	}
}
