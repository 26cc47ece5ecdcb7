/*
 * Adds a segment relation to the market and trader relations in one interface.
 */
namespace Jalvivex.Common.Domain
{
	public interface ISegmentMarketAndTraderRelated : ISegmentRelated, IMarketAndTraderRelated
	{
	}
}
