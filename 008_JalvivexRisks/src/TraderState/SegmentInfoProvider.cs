/*
 * Maps segment ids to markets. The constructor fills the segment set with the guid of each active
 * trading market. Segment ids convert directly to a MajorMarkets value.
 */
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Collections;
using Jalvivex.Config.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvivex.Risks.TraderState
{
	public class SegmentInfoProvider : ISegmentInfoProvider
	{
		private readonly ISet<Guid> _segments = new HashSet<Guid>();

		public SegmentInfoProvider()
		{
			foreach (var market in MarketsUtils.ActiveTradingMarkets)
			{
				_segments.Add(market.ToGuid());
			}
		}

		public MajorMarkets[] GetMajorMarkets(Guid segmentId)
		{
			return new[] { segmentId.ToMajorMarket() };
		}

		public ISet<Guid> GetAllSegments()
		{
			// Returns a ReadOnlySet wrapper over the internal set, not the set itself.
			return new ReadOnlySet<Guid>(_segments);
		}

		public SegmentInfo GetSegmentInfo(Guid segmentId)
		{
			// Guid.Empty gives SegmentInfo.Empty, and an id that does not convert gives null, so
			// callers must handle null.
			if (segmentId == Guid.Empty)
			{
				return SegmentInfo.Empty;
			}

			if (segmentId.TryConvertToMajorMarket(out var market))
			{
				return new MarketSegmentInfo(segmentId, market);
			}

			return null;
		}

		public IEnumerable<SegmentInfo> GetSegmentInfosForTicker(string ticker)
		{
			var market = ticker.GetMarket();
			// One entry per TradingMode value, each holding the guid of that mode's trading market
			// for the ticker's market.
			return Enum.GetValues(typeof(TradingMode)).Cast<TradingMode>()
				.Select(mode => new MarketSegmentInfo(market.ToTradingMarket(mode).ToGuid(), market))
				.ToArray();
		}
	}
}
