/*
 * Tracks the offset between the local UTC clock and an exchange clock. Each sample is converted
 * from market-local time to UTC, and local minus sample is stored in the inherited TimeDiff only
 * when it is smaller. A stored long.MaxValue counts as unset and accepts any sample.
 */
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Time;
using Jalvivex.Config.Enums;
using NLog;
using System;
using System.Threading;

namespace Jalvivex.Risks.TraderState
{
	public class RiskMgmtTimeService : SimpleTimeService
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly MajorMarkets market;
		private readonly long maxStep;
		private static readonly TimeSpan defaultMaxStep = TimeSpan.FromMinutes(1.5);

		public RiskMgmtTimeService(MajorMarkets market) :
			this(market, defaultMaxStep)
		{
		}

		public RiskMgmtTimeService(MajorMarkets market, TimeSpan maxStep)
		{
			this.market = market;
			this.maxStep = maxStep.Ticks;
		}

		public bool AddExchangeTimeSample(DateTime exchangeTime)
		{
			var localTicks = DateTime.UtcNow.Ticks;
			var sampleTicks = MarketTimeZones.ConvertLocalMarketTimeToUtc(exchangeTime, market).Ticks;
			var newDiff = localTicks - sampleTicks;
			for (long prevDiff = Interlocked.Read(ref TimeDiff); newDiff < prevDiff || prevDiff == long.MaxValue; prevDiff = Interlocked.Read(ref TimeDiff))
			{
				// A drop larger than maxStep (default 90 seconds) is rejected: with 10s stored, 8s
				// is accepted but -100s is not.
				if (prevDiff != long.MaxValue && prevDiff - newDiff > maxStep)
				{
					logger.Warn("Got bid ask quote with UTC time {0} when actual UTC time on market {1} was {2}", new DateTime(sampleTicks), market, new DateTime(localTicks));
					return false;
				}

				// If another thread changed TimeDiff, the loop re-reads it and retries.
				if (Interlocked.CompareExchange(ref TimeDiff, newDiff, prevDiff) == prevDiff) {
					return true;
				}
			}

			// Reached when the new difference is not smaller than the stored one.
			return false;
		}
	}
}
