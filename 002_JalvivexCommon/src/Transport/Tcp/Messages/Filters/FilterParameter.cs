/*
 * Quantities a filter can test: price, low, today's volume and volatility, average volume.
 */
namespace Jalvivex.Common.Transport.Tcp.Messages.Filters
{
	public enum FilterParameter
	{
		Price,
		LOW,
		TodayVolume,
		TodayVolatility,
		AverageVolume
	}
}
