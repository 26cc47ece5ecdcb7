/*
 * LevelSettings is a protobuf contract that pairs base filter settings with a distance from an
 * extremum and a hit count.
 */
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class LevelSettings
	{
		[ProtoMember(1)]
		public BaseFilterSettings BaseSettings { get; set; }

		[ProtoMember(2)]
		public double FromExtremum { get; set; }

		[ProtoMember(3)]
		public int Hits { get; set; }
	}
}
