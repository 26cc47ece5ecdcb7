/*
 * Gives a position's size without its sign: -200 gives 200.
 */
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public static class ReadonlyPositionExtensions
	{
		public static long GetUnsignedQty(this IReadonlyPosition position)
		{
			return Math.Abs(position.Qnty);
		}
	}
}
