/*
 * LowRange is a protobuf contract that wraps a single list of BarChart entries, serialized as
 * field 1.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class LowRange
	{
		[ProtoMember(1)]
		public List<BarChart> lrSet { get; set; }
	}
}
