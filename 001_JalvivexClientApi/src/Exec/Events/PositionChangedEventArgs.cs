/*
 * Event data for a change in one position, pairing the Position with its PositionUnrealized
 * values; both are stored as passed in, with no null checks, and exposed read-only.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientApi.Exec.Events
{
	public class PositionChangedEventArgs : EventArgs
	{
		private readonly Position position;
		private readonly PositionUnrealized unrealizedValues;

		public PositionChangedEventArgs(Position position, PositionUnrealized unrealizedValues)
		{
			this.position = position;
			this.unrealizedValues = unrealizedValues;
		}

		public Position Position
		{
			get { return position; }
		}

		public PositionUnrealized UnrealizedValues
		{
			get { return unrealizedValues; }
		}
	}
}
