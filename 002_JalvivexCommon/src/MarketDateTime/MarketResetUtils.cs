/*
 * Works out a market's logical trading date and the bounds of its trading day from a reset time
 * given in local market time. Each method converts between absolute instants and local market wall
 * time through MarketTimeZones, either ConvertToLocalMarketTime or the AddMarketTimeOffset
 * extension. GetResetTime ignores the market and returns zero for every market. A trading day
 * therefore runs from local midnight to the next local midnight.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Time;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.MarketDateTime
{
	public static class MarketResetUtils
	{
		public static readonly TimeSpan EasternTimeShift = new TimeSpan(1, 0, 0);
		private static readonly TimeSpan resetTime = TimeSpan.Zero;

		public static TimeSpan GetResetTime(MajorMarkets market)
		{
			return resetTime;
		}

		public static Date GetLogicalDate(MajorMarkets market, DateTimeOffset dateTime)
		{
			var marketDateTime = MarketTimeZones.ConvertToLocalMarketTime(dateTime, market);
			return GetLogicalDate(market, marketDateTime);
		}

		public static Date GetLogicalDate(MajorMarkets market, DateTime marketDateTime)
		{
			// A time before the reset counts toward the previous logical day. With the zero reset,
			// TimeOfDay is never below it, so 23:30 local keeps its own calendar date.
			if (marketDateTime.TimeOfDay < GetResetTime(market))
			{
				return new Date(marketDateTime.Date.AddDays(-1));
			}
			return new Date(marketDateTime.Date);
		}

		public static TimeInterval GetTradingDayInterval(MajorMarkets market, Date logicalTradingDate)
		{
			// The end is one local day after the start, and each end gets the offset of its own
			// wall time. In a zone with daylight saving, a day that spans the change is therefore
			// 23 or 25 hours long.
			var tradeDayStartMarket = logicalTradingDate.Add(GetResetTime(market));
			var tradeDayEndMarket = tradeDayStartMarket.AddDays(1.0);

			return new TimeInterval
				(
					MarketTimeZones.AddMarketTimeOffset(tradeDayStartMarket, market),
					MarketTimeZones.AddMarketTimeOffset(tradeDayEndMarket, market));
		}

		public static DateTimeOffset GetLogicalDayBeginning(MajorMarkets market, Date logicalTradingDate)
		{
			return MarketTimeZones.AddMarketTimeOffset(logicalTradingDate.Add(GetResetTime(market)), market);
		}

		/// <summary>
		/// Adds one day to the reset in market time and applies that time's own offset, like
		/// GetTradingDayInterval.
		/// </summary>
		public static DateTimeOffset GetLogicalDayEnd(MajorMarkets market, Date logicalTradingDate)
		{
			return MarketTimeZones.AddMarketTimeOffset(logicalTradingDate.Add(GetResetTime(market)).AddDays(1.0), market);
		}

		public static DateTimeOffset GetNextMarketReset(MajorMarkets market, DateTimeOffset dateTime)
		{
			var marketDateTime = MarketTimeZones.ConvertToLocalMarketTime(dateTime, market);
			var marketDate = marketDateTime.Date;
			// At or after the reset, the next reset is the following day. A time of exactly 00:00
			// returns the next midnight, never the instant that was passed in.
			if (marketDateTime.TimeOfDay >= GetResetTime(market))
			{
				marketDate = marketDate.AddDays(1.0);
			}
			return MarketTimeZones.AddMarketTimeOffset(marketDate.Add(GetResetTime(market)), market);
		}
	}

}
