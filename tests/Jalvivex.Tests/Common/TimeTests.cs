using System;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Time;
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
			Assert.Equal(Local(2023, 7, 10), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.USMARKET));
			Assert.Equal(Local(2023, 1, 10), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 1, 15), MajorMarkets.USUSDT));
			Assert.Equal(Utc(2023, 7, 14), Local(2023, 7, 10).ConvertLocalMarketTimeToUtc(MajorMarkets.USMID));
			// Moscow: UTC+3, but UTC+4 from spring 2011 to autumn 2014
			Assert.Equal(Local(2023, 7, 17), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.VIRTUAL));
			Assert.Equal(Local(2012, 7, 18), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2012, 7, 14), MajorMarkets.VIRTUAL));
			Assert.Equal(Utc(2012, 7, 14), Local(2012, 7, 18).ConvertLocalMarketTimeToUtc(MajorMarkets.VIRTUAL));
			// the London market keeps UTC all year
			Assert.Equal(Local(2023, 7, 14), MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.UTEX));
			Assert.Equal(Utc(2023, 7, 14), Local(2023, 7, 14).ConvertLocalMarketTimeToUtc(MajorMarkets.UTEXUSDT));

			Assert.Null(MarketTimeZones.TryConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.Unknown));
			Assert.Throws<NotImplementedException>(() => MarketTimeZones.ConvertUtcToLocalMarketTime(Utc(2023, 7, 14), MajorMarkets.Unknown));
		}

		[Fact]
		public void MarketTimeServiceUsesTheServerCorrectedClock()
		{
			var time = new SimpleTimeService();
			var market = new MarketTimeService(time);
			Assert.InRange(market.GetLocalTime(MajorMarkets.UTEX) - DateTime.UtcNow, TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(5));

			time.UpdateDiff(DateTime.UtcNow.AddHours(1));
			Assert.InRange(time.GetUtcTime() - DateTime.UtcNow, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(61));
			Assert.InRange(market.GetLocalTime(MajorMarkets.UTEX) - DateTime.UtcNow, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(61));
			Assert.Null(market.FindLocalTime(MajorMarkets.Unknown));
		}
	}
}
