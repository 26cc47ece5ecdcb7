/*
 * Per-market cache of trade schedule events, stored as time-keyed points in an interval collection
 * and queried for the phase at, after or between given times. Queries taking a DateTime treat it
 * as local market time and convert it to UTC first. EnsureTimeInterval asks the provider only for
 * ranges the cache does not already cover, tracks each request by Guid, and signals a wait handle
 * once the snapshot is stored. Pushed updates from the provider subscription are merged into the
 * same collection and then re-raised through OnUpdate. dataSync guards the collection and
 * requestSync the pending requests; neither lock is held while calling the provider.
 */
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.TradeSchedule;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Time;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Data.MarketSchedule.Cache
{
	public class MarketScheduleCache : IMarketScheduleCache
	{
		public event Action<IEnumerable<TradeScheduleEvent>> OnUpdate;

		private readonly IMarketScheduleProvider provider;
		private readonly MarketTimeService marketTimeService;
		private readonly MajorMarkets market;
		private readonly IDisposable subscriptionHandle;

		private readonly object dataSync = new object();
		/// <summary>
		/// Points are keyed by UTC time; every read and write goes through dataSync because
		/// provider callbacks may add to it while queries run.
		/// </summary>
		private readonly DataIntervalCollection<DateTime, TradeScheduleEventPoint> data =
			new DataIntervalCollection<DateTime, TradeScheduleEventPoint>(DataIntervalUnionMode.OverrideRelevant);

		private readonly object requestSync = new object();
		/// <summary>
		/// Pending snapshot requests by id; an entry is removed when its response is handled, and
		/// responses with unknown ids are dropped.
		/// </summary>
		private readonly Dictionary<Guid, MarketScheduleRequestDetails> requests = new Dictionary<Guid, MarketScheduleRequestDetails>();

		public MarketScheduleCache(IMarketScheduleProvider provider, MajorMarkets market, MarketTimeService marketTimeService)
		{
			if (provider == null) throw new ArgumentNullException(nameof(provider));
			
			this.provider = provider;
			this.marketTimeService = marketTimeService;
			this.market = market;

			// The subscription is made in the constructor, so pushed updates for this market start
			// arriving as soon as the cache exists.
			subscriptionHandle = provider.Subscribe(market, ScheduleUpdateHandler);
		}

		public MajorMarkets Market => market;

		public TradeScheduleEvent? GetPhase(DateTime time)
		{
			time = MarketTimeZones.ConvertLocalMarketTimeToUtc(time, market);
			return GetPhaseAtUtc(time);
		}

		public TradeScheduleEvent? GetPhase(DateTimeOffset time)
		{
			return GetPhaseAtUtc(time.UtcDateTime);
		}

		/// <summary>
		/// Returns the latest point at or before the UTC time, the phase in effect at that moment,
		/// or null when no stored point lies at or to the left of it.
		/// </summary>
		private TradeScheduleEvent? GetPhaseAtUtc(DateTime time)
		{
			TradeScheduleEventPoint point;
			lock (dataSync)
			{
				if (!data.GetPointAtOrToTheLeft(time, out point))
					return null;
			}
			return ConvertPoint(point);
		}

		public TradeScheduleEvent? GetNextPhase(DateTime time)
		{
			time = MarketTimeZones.ConvertLocalMarketTimeToUtc(time, market);

			TradeScheduleEventPoint point;
			lock (dataSync)
			{
				if (!data.GetPointToTheRight(time, out point))
					return null;
			}
			return ConvertPoint(point);
		}

		public TradeScheduleEvent? GetCurrentPhase()
		{
			return GetPhase(marketTimeService.GetLocalTime(market));
		}

		public TradeScheduleEvent? GetNextPhase()
		{
			return GetNextPhase(marketTimeService.GetLocalTime(market));
		}

		private TradeScheduleEvent ConvertPoint(TradeScheduleEventPoint point)
		{
			return new TradeScheduleEvent(point.Type, point.Time);
		}

		/// <summary>
		/// Both bounds are local market time; the result is null when the collection yields no
		/// points for the range, otherwise one event per point in the collection's order.
		/// </summary>
		public TradeScheduleEvent[] GetPhases(DateTime from, DateTime to)
		{
			from = MarketTimeZones.ConvertLocalMarketTimeToUtc(from, market);
			to = MarketTimeZones.ConvertLocalMarketTimeToUtc(to, market);

			TradeScheduleEventPoint[] points;
			lock (dataSync)
			{
				points = data.TryGetPointsBetween(from, to, true);
			}

			if (points == null)
				return null;

			var result = new TradeScheduleEvent[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				result[i] = ConvertPoint(points[i]);
			}
			return result;
		}

		public System.Threading.WaitHandle EnsureTimeInterval(DateTime @from, DateTime? to)
		{
			from = MarketTimeZones.ConvertLocalMarketTimeToUtc(@from, market);
			// A null end means open-ended: the cover check and the request details use
			// DateTime.MaxValue, but the provider still receives null.
			to = to.HasValue ? MarketTimeZones.ConvertLocalMarketTimeToUtc(to.Value, market) : default(DateTime?);
			var toEx = to ?? DateTime.MaxValue;

			lock (dataSync)
			{
				//  If the interval is covered by the data we have, no need to request anything
				if (data.Includes(from, toEx))
				{
					return null;
				}
			}

			var requestId = Guid.NewGuid();
			var requestDetails = new MarketScheduleRequestDetails(requestId, from, toEx);

			// The request is registered before it is sent, so a response that arrives before
			// GetEvents returns still finds its details.
			lock (requestSync)
			{
				requests.Add(requestId, requestDetails);
			}

			provider.GetEvents(market, from, to, ScheduleSnapshotHandler, requestId);

			return requestDetails.CompletionHandle;
		}

		public IDisposable GetEventsAndUpdates(MajorMarkets majorMarkets, DateTime snapshotStart, DateTime? snapshotEnd, 
			Action<MarketScheduleContainer> update)
		{
			var context = new MarketScheduleSubscriptionContext(this, market, snapshotStart, snapshotEnd, update);

			return context.SubscriptionHandle;
		}

		private void ScheduleSnapshotHandler(MarketScheduleRequestResult marketScheduleRequestResult)
		{
			MarketScheduleRequestDetails requestDetails;
			lock (requestSync)
			{
				if (!requests.TryGetValue(marketScheduleRequestResult.RequestId, out requestDetails))
				{
					return;
				}
				requests.Remove(marketScheduleRequestResult.RequestId);
			}

			var events = marketScheduleRequestResult.Events.Select(e => new TradeScheduleEventPoint(e)).ToList();

			DateTime start;
			DateTime end;
			// The stored interval is widened to take in returned events outside the request: a
			// request for 09:00 to 17:00 answered with first and last events at 08:30 and 18:00
			// stores 08:30 to 18:00. With no events the stored interval is exactly the requested
			// range.
			if (events.Count > 0)
			{
				start = Util.Min(requestDetails.From, events[0].Time);
				end = Util.Max(requestDetails.To, events[events.Count - 1].Time);
			}
			else
			{
				start = requestDetails.From;
				end = requestDetails.To;
			}

			var interval = new StoredDataInterval<DateTime, TradeScheduleEventPoint>(start, end, events);

			lock (dataSync)
			{
				data.Add(interval);
			}

			// Signalled only after the interval is added, so a waiter woken by it reads the new
			// data.
			requestDetails.CompletionHandle.Set();
		}

		private void ScheduleUpdateHandler(IEnumerable<TradeScheduleEvent> tradeScheduleEvents)
		{
			// Sorting makes the first and last points the interval bounds and gives OnUpdate its
			// events in time order.
			var orderedEvents = tradeScheduleEvents.OrderBy(e => e.Time).ToList();
			var points = orderedEvents.Select(e => new TradeScheduleEventPoint(e)).ToList();

			//  We need at least two points to form an interval
			if (points.Count < 2)
			{
				return;
			}

			var interval = new StoredDataInterval<DateTime, TradeScheduleEventPoint>(points[0].Time, points[points.Count - 1].Time, points);

			lock (dataSync)
			{
				data.Add(interval);
			}

			// Raised after the data is stored and outside the lock; an update with fewer than two
			// events is neither stored nor raised.
			OnUpdate?.Invoke(orderedEvents);
		}
	}
}
