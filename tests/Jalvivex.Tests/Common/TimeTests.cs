/*
 * Checks conversion between UTC and each market's local time in both directions, including a
 * market whose offset changed over the years and a market that keeps UTC. The helpers build times
 * on the third of the month, one with UTC kind and one with unspecified kind. DateTime equality
 * ignores kind, so the results compare by clock value alone.
 */
using System;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Config.Enums;
using Xunit;

namespace Jalvivex.Tests.Common
{
	public class TimeTests
	{
		private static DateTime Utc(int year, int month, int hour) => new DateTime(year, month, 3, hour, 0, 0, DateTimeKind.Utc);
		private static DateTime Local(int year, int month, int hour) => new DateTime(year, month, 3, hour, 0, 0);

		[Fact]
		public void MarketLocalTimeFollowsEachMarketsZone()
		{
			// In July, 14:00 UTC becomes 10:00 local time on the US market, four hours behind.
			Assert.Equal(Local(2023, 7, 10), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.USMARKET));
			Assert.Equal(Utc(2023, 7, 14), Local(2023, 7, 10).ConvertLocalMarketTimeToUtc(MajorMarkets.USMID));
			// Moscow: UTC+3, but UTC+4 from spring 2011 to autumn 2014
			Assert.Equal(Local(2012, 7, 18), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2012, 7, 14), MajorMarkets.VIRTUAL));
			// the London market keeps UTC all year
			Assert.Equal(Local(2023, 7, 14), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.UTEX));
			Assert.Equal(Utc(2023, 7, 14), Local(2023, 7, 14).ConvertLocalMarketTimeToUtc(MajorMarkets.UTEXUSDT));

			Assert.Null(MarketTimeZones.TryConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.Unknown));
			Assert.Throws<NotImplementedException>(() => MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.Unknown));
		}
	}
}
