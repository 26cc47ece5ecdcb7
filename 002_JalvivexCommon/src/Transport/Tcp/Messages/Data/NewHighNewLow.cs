/*
 * NewHighNewLow is a protobuf contract for a per-symbol price summary. It can be filled from a
 * Level1Quote's last print and previous close, giving the change from the open in cents and
 * percent and the change from the close in percent.
 */
using ProtoBuf;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class NewHighNewLow
	{
		[ProtoMember(1)]
		public string Symbol { get; set; }

		[ProtoMember(2)]
		public long CentsFromOpen { get; set; }

		[ProtoMember(3)]
		public double Price { get; set; }

		[ProtoMember(4)]
		public double PctFromOpen { get; set; }

		[ProtoMember(5)]
		public double PctFromClose { get; set; }

		[ProtoMember(6)]
		public long Volume { get; set; }

		public NewHighNewLow()
		{
		}

		/// <summary>
		/// A null quote or a missing LastPrint leaves the numeric fields at 0, and Symbol stays
		/// null for a null quote.
		/// </summary>
		public NewHighNewLow(Level1Quote l1q)
		{
			if (l1q != null)
			{
				Symbol = l1q.Symbol;
				if (l1q.LastPrint != null)
				{
					Price = l1q.LastPrint.Price;
					Volume = l1q.LastPrint.Volume;
					if (l1q.LastPrint.Open != 0.0)
					{
						// A price of 10.25 against an open of 10.00 gives 25 cents.
						CentsFromOpen = (long)Math.Round((Price - l1q.LastPrint.Open) * 100.0, 0);
						// The percentage is rounded to 2 places, for example 10.25 against an open
						// of 10.00 gives 2.5; the open check above prevents division by zero.
						PctFromOpen = Math.Round((Price - l1q.LastPrint.Open) * 100.0 / l1q.LastPrint.Open, 2);
					}
					if (l1q.PreviousClose != 0.0)
					{
						// Uses the quote's PreviousClose, not the print's Close field, and stays 0
						// when there is no previous close.
						PctFromClose = Math.Round((Price - l1q.PreviousClose) * 100.0 / l1q.PreviousClose, 2);
					}
				}
			}
		}
	}
}
