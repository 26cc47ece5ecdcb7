/*
 * LowRangeSettings is a protobuf contract that combines base filter settings, a distance from an
 * extremum and a RangeInt interval.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class LowRangeSettings
	{
		[ProtoMember(1)]
		public BaseFilterSettings BaseSettings { get; set; }

		[ProtoMember(2)]
		public double FromExtremum { get; set; }

		[ProtoMember(3)]
		public RangeInt Interval { get; set; }
	}
}
