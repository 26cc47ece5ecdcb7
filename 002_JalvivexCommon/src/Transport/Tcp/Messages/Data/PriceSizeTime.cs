using System;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	/// <summary>
	/// One side of a quote. Time is the time of day in the market's local time.
	/// </summary>
	[ProtoContract]
	public class PriceSizeTime
	{
		[ProtoMember(1)]
		public double Price { get; set; }

		[ProtoMember(2)]
		public long Size { get; set; }

		[ProtoMember(3)]
		public TimeSpan Time { get; set; }

		public PriceSizeTime Clone()
		{
			return (PriceSizeTime)MemberwiseClone();
		}

		public override string ToString()
		{
			return $"{Price}x{Size}@{Time}";
		}
	}
}
