/*
 * Builds a SegmentMarketAndLogin from any ISegmentMarketAndTraderRelated value by copying its
 * segment id, market and trader id.
 */
namespace Jalvivex.Common.Domain
{
	public static class SegmentMarketAndTraderRelatedExtensions
	{
		public static SegmentMarketAndLogin CreateSegmentMarketAndLogin(this ISegmentMarketAndTraderRelated segmentMarketAndTraderRelated)
		{
			return new SegmentMarketAndLogin(segmentMarketAndTraderRelated.SegmentId, segmentMarketAndTraderRelated.Market, segmentMarketAndTraderRelated.TraderId);
		}
	}
}
