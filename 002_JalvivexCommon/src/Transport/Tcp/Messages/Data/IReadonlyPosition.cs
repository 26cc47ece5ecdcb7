/*
 * Read-only view of a trader's position in one symbol and segment: quantities, side, prices,
 * realized and unrealized results, fees; Clone returns a Position.
 */
using Jalvivex.Common.Domain;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	public interface IReadonlyPosition : ISymbolAndMarketRelated, ISegmentRelated, ITraderRelated
	{
		long Qnty { get; }
		long TotalQty { get; }
		PositionSide PositionSide { get; }
		double AvgPrice { get; }
		double AggregatedExecutions { get; }
		double RealizedGross { get; }
		double Unrealized { get; }
		double Fees { get; }
		double Best { get; }
		double UsedBuyingPower { get; }
		Position Clone();
	}
}
