/*
 * Levels is a protobuf contract holding two string-keyed maps of PriceLevel entries, one for
 * supports and one for resists.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class Levels
	{
		[ProtoMember(1)]
		public Dictionary<string, PriceLevel> Supports { get; set; }

		[ProtoMember(2)]
		public Dictionary<string, PriceLevel> Resists { get; set; }
	}
}
