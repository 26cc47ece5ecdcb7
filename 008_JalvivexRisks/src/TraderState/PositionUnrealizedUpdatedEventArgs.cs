/*
 * Event data for a change in a position's unrealized value. The constructor reads symbol, new
 * unrealized, quantity and realized gross from the position. The caller must supply the old
 * unrealized value and previous quantity. ToString formats all six values.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.Risks.TraderState
{
	public class PositionUnrealizedUpdatedEventArgs : EventArgs
	{
		/// <summary>
		/// The numeric values are copied here, so later changes to the position do not alter this
		/// object.
		/// </summary>
		public PositionUnrealizedUpdatedEventArgs(double oldUnrealized, IReadonlyPosition position,
			long previousQnty)
		{
			Symbol = position.Symbol;
			OldUnrealized = oldUnrealized;
			NewUnrealized = position.Unrealized;
			Qnty = position.Qnty;
			RealizedGross = position.RealizedGross;
			PreviousQnty = previousQnty;
		}

		public string Symbol { get; }
		public double OldUnrealized { get; }
		public double NewUnrealized { get; }
		public long Qnty { get; }
		public long PreviousQnty { get; }
		public double RealizedGross { get; }

		public override string ToString()
		{
			return $"{nameof(Symbol)}: {Symbol}, {nameof(OldUnrealized)}: {OldUnrealized}, " +
			       $"{nameof(NewUnrealized)}: {NewUnrealized}, " +
			       $"{nameof(Qnty)}: {Qnty}, " +
			       $"{nameof(PreviousQnty)}: {PreviousQnty}, " +
			       $"{nameof(RealizedGross)}: {RealizedGross}";
		}
	}
}
