/*
 * Immutable snapshot of one trader's unrealized figures for a symbol in a segment, built only
 * through two factories. Create copies the values from a PositionUnrealizedValues, takes cost and
 * best separately, and marks the snapshot subscribed. CreateEmpty marks it unsubscribed and sets
 * every numeric field to NaN.
 */
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.Risks.TraderState
{
	/// <summary>
	/// Representing a position's unrealized part. 
	/// This could be created for a position where quotes are subscribed or it may be a position calculated with no new quotes arriving.
	/// </summary>
	public class PositionUnrealized
	{
		/// <summary>
		/// Private, so IsSubscribed is always set by Create (true) or CreateEmpty (false).
		/// </summary>
		private PositionUnrealized(string traderId, string symbol, bool isSubscribed, double lastPrice, double unrealized,
			double grossDayPnL, double totalNetDayPnL, double unrealizedPnLinTicks, double lossFromTop, double cost, double best, Guid segmentId)
		{
			this.TraderId = traderId;
			this.Symbol = symbol;
			this.IsSubscribed = isSubscribed;
			this.LastPrice = lastPrice;
			this.Unrealized = unrealized;
			this.GrossDayPnL = grossDayPnL;
			this.TotalNetDayPnL = totalNetDayPnL;
			this.UnrealizedPnLinTicks = unrealizedPnLinTicks;
			this.LossFromTop = lossFromTop;
			this.Cost = cost;
			this.Best = best;
			this.SegmentId = segmentId;
		}

		/// <summary>
		/// Cost and best come from the caller, not from unrealizedValues.
		/// </summary>
		public static PositionUnrealized Create(string traderId, string symbol, Guid segmentId, PositionUnrealizedValues unrealizedValues, double cost, double best)
		{
			return new PositionUnrealized(traderId, symbol, true, unrealizedValues.LastPrice, unrealizedValues.Unrealized, 
				unrealizedValues.GrossDayPnL, unrealizedValues.TotalNetDayPnL, unrealizedValues.UnrealizedPnLinTicks,  
				unrealizedValues.LossFromTop, cost, best, segmentId);
		}

		public static PositionUnrealized CreateEmpty(string traderId, string symbol, Guid segmentId)
		{
			// NaN, unlike 0, can be detected with double.IsNaN, and any arithmetic on these fields
			// yields NaN.
			return new PositionUnrealized(traderId, symbol, false, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, segmentId);
		}

		public string TraderId { get; }
		public string Symbol { get; }
		public bool IsSubscribed { get; }
		public double LastPrice { get; }
		public double Unrealized { get; }
		public double GrossDayPnL { get; }
		public double TotalNetDayPnL { get; }
		public double UnrealizedPnLinTicks { get; }
		public double LossFromTop { get; }
		public double Cost { get; }
		public double Best { get; }
		public Guid SegmentId { get; }
	}
}
