/*
 * Converts an exchange timestamp from local market time to UTC using the timestamp's own Market. A
 * missing timestamp stays null instead of being converted.
 */
using System;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Time;
using ProtoBuf;
namespace Jalvivex.Common.Transport.Tcp.Messages
{
	public static class ExchangeTimestampedExtensions
	{
		public static DateTime? GetUtcExchangeTimestamp(this IExchangeTimestamped ts, MarketTimeService marketTimeService)
		{
			var result = ts.GetExchangeTimestamp(marketTimeService);
			return result.HasValue ? MarketDateTime.MarketTimeZones.ConvertLocalMarketTimeToUtc(result.Value, ts.Market) : (DateTime?)null;
		}
	}
}
