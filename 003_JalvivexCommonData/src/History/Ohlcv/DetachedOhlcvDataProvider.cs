/*
 * Serves OHLCV bars for one ticker and aggregated interval, answering range queries from a
 * subclass cache and otherwise issuing server requests that subclasses send and complete. GetData
 * aligns the range and clips it to market time, then either returns cached points or joins or
 * creates a DataRequest tracked under requestSync. Responses arrive through HandleRequestResult,
 * which completes the matching request, stores its points and starts the print subscription. Late
 * answers to timed-out requests are only cached. Prints are aligned to their bar, merged into the
 * cache and sent to a copy-on-write handler array guarded by printSubscriptionSync.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Data.Generic.Uplink;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Threading.Tasks;
using Jalvivex.Common.Time;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;

#endregion

namespace Jalvivex.Common.Data.History.Ohlcv
{
	public abstract class DetachedOhlcvDataProvider<TSettings> :
		HistoryDataProvider<OhlcvDataPoint, TSettings>,
		IDelayedSubscriptionFeed
		where TSettings : ITickerDataProviderSettings, IAggregatedChartDataProviderSettings
	{
		/// <summary>
		/// Margin subtracted from interval ends and from lookupTo near a bar boundary;
		/// MemoryOhlcvDataCache reads it too.
		/// </summary>
		public static readonly TimeSpan Epsilon = TimeSpan.FromSeconds(10);
		private static readonly TimeSpan unsubscriptionDelay = TimeSpan.FromMinutes(3);
		/// <summary>
		/// Upper bound on how far past market now a stored interval may claim coverage.
		/// </summary>
		public static readonly TimeSpan MaxBarRelevanceTime = TimeSpan.FromMinutes(15);

		/// <summary>
		/// For example, 5-minute bars give a dataOverlapInterval of 15 minutes, added on both sides
		/// of cache lookups and of the interval sent to the server.
		/// </summary>
		private const int DataRequestOverlapMultiplier = 3;

		/// <summary>
		/// Timed-out requests archived at least this long ago are dropped by
		/// RemoveRetiredTimedOtRequests.
		/// </summary>
		private static readonly TimeSpan timedOutRequestRetireTime = TimeSpan.FromMinutes(30);

		private readonly TSettings settings;
		protected readonly MajorMarkets Market;
		private readonly ITimeService timeService;
		private readonly ITickerInfoProvider tickerInfoProvider;
		protected readonly TimeSpan AggregationInterval;
		/// <summary>
		/// When null, BuildDataIntervalFromPoints extends a bar by one calendar month instead of a
		/// fixed span.
		/// </summary>
		private readonly TimeSpan? preciseAggregationInterval;
		private readonly TimeSpan dataOverlapInterval;
		/// <summary>
		/// Read and written under requestSync; true while the subclass response subscription is
		/// active.
		/// </summary>
		private bool subscribedForResponse;
		/// <summary>
		/// Changed only by DoSubscribeForPrints and DoUnsubscribeFromPrints, whose callers here
		/// hold printSubscriptionSync.
		/// </summary>
		private bool subscribedForPrints;
		private readonly Timer timedOutRequestRemover;
		private readonly bool alignToMarketNow;
		private readonly bool waitForTimedOutData;

		/// <summary>
		/// Keeps a timed-out request with the local time it was archived, so a late answer can
		/// still be cached and the record retired later.
		/// </summary>
		private class TimedOutRequestRecord
		{
			private readonly DateTime archiveTime;
			private readonly DataRequest<DateTime, OhlcvDataPoint> request;

			public TimedOutRequestRecord(DataRequest<DateTime, OhlcvDataPoint> request)
			{
				this.archiveTime = DateTime.Now;
				this.request = request;
			}

			public DateTime ArchiveTime
			{
				get
				{
					return this.archiveTime;
				}
			}

			public DataRequest<DateTime, OhlcvDataPoint> Request
			{
				get
				{
					return this.request;
				}
			}
		}

		private readonly object requestSync = new object();
		private readonly object printSubscriptionSync = new object();

		/// <summary>
		/// ongoingRequests and requestHash hold the same pending requests: the list is scanned for
		/// matching bounds, the dictionary finds a request by id.
		/// </summary>
		private readonly List<DataRequest<DateTime, OhlcvDataPoint>> ongoingRequests = new List<DataRequest<DateTime, OhlcvDataPoint>>();
		private readonly Dictionary<Guid, DataRequest<DateTime, OhlcvDataPoint>> requestHash = new Dictionary<Guid, DataRequest<DateTime, OhlcvDataPoint>>();
		/// <summary>
		/// Ids of requests that timed out while waitForTimedOutData is set; while non-empty, the
		/// response subscription stays active.
		/// </summary>
		private readonly Dictionary<Guid, TimedOutRequestRecord> timedOutRequests = new Dictionary<Guid, TimedOutRequestRecord>();

		/// <summary>
		/// Replaced by a new array on each add or remove, so SendPointUpdate can iterate the array
		/// it read without locking.
		/// </summary>
		private PointHandlerRecord<DateTime, OhlcvDataPoint>[] pointHandlers = new PointHandlerRecord<DateTime, OhlcvDataPoint>[0];

		protected DetachedOhlcvDataProvider(TSettings settings,
			IDelayedUnsubscriptionManager unsubscriptionManager,
			bool waitForTimedOutData,
			ITimeService timeService,
			ITickerInfoProvider tickerInfoProvider,
			bool alignToMarketNow = true)
			: base(settings)
		{
			this.settings = settings;
			this.alignToMarketNow = alignToMarketNow;
			this.waitForTimedOutData = waitForTimedOutData;
			this.timeService = timeService;
			this.tickerInfoProvider = tickerInfoProvider;

			tickerInfoProvider.TickersChanged += OnTickerInfoProviderMarketChanged;

			Market = settings.Ticker.GetMarket();

			unsubscriptionManager.RegisterFeed(this);

			if (!settings.Interval.IsAggregation)
			{
				throw new ArgumentException($"Can't work with non-aggregated interval {settings.Interval}");
			}

			AggregationInterval = settings.Interval.GetAggregationIntervalApprox();
			preciseAggregationInterval = settings.Interval.GetAggregationInterval();

			this.dataOverlapInterval =
				TimeSpan.FromSeconds(AggregationInterval.TotalSeconds*DataRequestOverlapMultiplier);
			if (waitForTimedOutData) {
				// The first tick comes after 60 minutes, later ones every 3 minutes (a tenth of
				// the retire time).
				this.timedOutRequestRemover = new System.Threading.Timer(
					RemoveRetiredTimedOtRequests,
					null,
					timedOutRequestRetireTime + timedOutRequestRetireTime,
					TimeSpan.FromTicks(timedOutRequestRetireTime.Ticks/10));
			}
		}

		private void OnTickerInfoProviderMarketChanged(object sender, MarketTickersChangedEventArgs e)
		{
		}

		/// <summary>
		/// Returns either a task that completes with cached points, or the result proxy of a
		/// pending DataRequest that completes when the server answers.
		/// </summary>
		public override CancelableTask<IDataResult<DateTime, OhlcvDataPoint>> GetData(DateTime from, DateTime to)
		{
			if (from > to)
			{
				throw new ArgumentException("From should be less than to, instead got from = " + from + ", to = " + to);
			}

			// The caller's from is kept so the code below can tell whether alignment or the
			// market-now shift moved it.
			var dataProvRequestedFrom = from;
			var dataProvRequestedTo = to;

			from = from.AlignPrintTime(settings.Interval);
			if (alignToMarketNow)
			{
				var marketNow = GetMarketNow();
				// A range starting in the past is cut off at market now; a range starting in the
				// future keeps its length but is moved to end at market now, e.g. from 10:05 to
				// 10:15 with now 10:00 becomes 9:50 to 10:00.
				if (from < marketNow)
				{
					to = marketNow.Min(to);
				}
				else
				{
					from = marketNow - (to - from);
					to = marketNow;
				}
			}

			var lookupFrom = from;
			var lookupTo = to;

			// If from was moved and the range spans more than one bar, the lookup starts one bar
			// later.
			if (dataProvRequestedFrom != from && lookupTo - lookupFrom > AggregationInterval)
			{
				// Time delay, we should request points for previous bar
				lookupFrom += AggregationInterval;
			}

			var alignedTo = lookupTo.AlignPrintTime(settings.Interval);
			// A lookupTo within Epsilon of its bar's end is pulled back by Epsilon: with 5-minute
			// bars and alignedTo 10:00, lookupTo 10:04:55 gives 4:55 ≥ 4:50 and becomes 10:04:45.
			if (lookupTo - alignedTo >= AggregationInterval - Epsilon)
			{
				// Time delay, we should request points for previous bar
				lookupTo -= Epsilon;
			}

			DataIntervalBoundaries<DateTime> missingInterval;
			// A null result means the cache lacks data; missingInterval then holds the part to
			// fetch.
			var cachedResult = GetPointsFromCache(lookupFrom, lookupTo, lookupFrom - dataOverlapInterval,
				lookupTo + dataOverlapInterval, out missingInterval);
			if (cachedResult != null)
			{
				var task = new CancelableTask<IDataResult<DateTime, OhlcvDataPoint>>(ct => ReturnCachedResult(cachedResult));
				task.Start();
				return task;
			}

			// Pending requests are matched on these bar-aligned bounds, not on the lookup bounds.
			var alignedFrom = from.AlignPrintTime(settings.Interval);
			alignedTo = to.AlignPrintTime(settings.Interval);

			DataRequest<DateTime, OhlcvDataPoint> dataRequest = null;
			var hasPendingRequest = false;

			/**
			 * We should check if we have request interval equal or containing our request. 
			 * If we found any request covering our interval we will not generate a new request, but wait the
			 * previous to result, and return his result to this request as well.
			 */
			lock (requestSync)
			{
				foreach (var request in ongoingRequests)
				{
					// Sharing requires both aligned bounds to be equal.
					if (alignedFrom == request.AlignedRequestedStart && alignedTo == request.AlignedRequestedEnd)
					{
						dataRequest = request;
						hasPendingRequest = true;
						break;
					}
				}

				if (dataRequest == null)
				{
					// The server is asked for the missing part widened by dataOverlapInterval; the
					// lookup bounds are kept to read the cache once the answer arrives.
					dataRequest = new DataRequest<DateTime, OhlcvDataPoint>(
						lookupFrom, lookupTo,
						missingInterval.DataFrom - dataOverlapInterval, missingInterval.DataTo + dataOverlapInterval,
						alignedFrom, alignedTo);

					ongoingRequests.Add(dataRequest);
					requestHash.Add(dataRequest.RequestId, dataRequest);
				}
			}

			// Only the caller that created the request sends it; the others wait on the same
			// result proxy.
			if (!hasPendingRequest)
			{
				SendRequest(dataRequest);
			}
			return dataRequest.GetResultProxy();
		}

		protected virtual void OnServerRequestSent(DataRequest<DateTime, OhlcvDataPoint> dataRequest) { }

		protected virtual void SendRequest(DataRequest<DateTime, OhlcvDataPoint> dataRequest)
		{
			// The response subscription is made before OnServerRequestSent, so it is active by the
			// time the answer comes back.
			lock (requestSync)
			{
				if (!subscribedForResponse)
				{
					SubscribeForResponse();
					subscribedForResponse = true;
				}
			}

			OnServerRequestSent(dataRequest);
		}

		private IDataResult<DateTime, OhlcvDataPoint> ReturnCachedResult(OhlcvDataPoint[] result)
		{
			return new DataResult<DateTime, OhlcvDataPoint>(DataResultType.Success, result);
		}

		protected ITimeService TimeService
		{
			get
			{
				return timeService;
			}
		}

		protected virtual bool HasSubscribers { get { return pointHandlers.Length > 0; } }

		protected bool SubscribedForPrints { get { return this.subscribedForPrints; } }

		/// <summary>
		/// Throws if already subscribed; callers check the flag under printSubscriptionSync first.
		/// </summary>
		private void DoSubscribeForPrints()
		{
			if (subscribedForPrints) {
				throw new InvalidOperationException("Yo dawg, can't subscribe while subscribed.");
			}
			SubscribeForPrints();
			subscribedForPrints = true;
		}

		/// <summary>
		/// Returns true only when this call made the subscription. The lock is re-entrant, so
		/// SatisfyDataRequest can call this while already holding it.
		/// </summary>
		protected bool SubscribeForPrintsIfNeeded() {
			lock (this.printSubscriptionSync) {
				if (!SubscribedForPrints) {
					DoSubscribeForPrints();
					return true;
				}
			}
			return false;
		}

		protected abstract OhlcvDataPoint[] GetPointsFromCache(DateTime lookupFrom, DateTime lookupTo,
			DateTime desiredFrom, DateTime desiredTo, out DataIntervalBoundaries<DateTime> missingInterval);

		protected abstract void SubscribeForResponse();

		protected abstract void SubscribeForPrints();
		protected abstract void UnsubscribeFromPrints();
		protected abstract PointChangeAction UpdatePointInCache(ref OhlcvDataPoint point, DateTime updateTime,
			PrintDataPart dataPart);

		private void DoUnsubscribeFromPrints()
		{
			if (!subscribedForPrints) {
				throw new InvalidOperationException("Yo dawg, can't unsubscribe while unsubscribed.");
			}
			UnsubscribeFromPrints();
			subscribedForPrints = false;
		}

		protected virtual void SendPointUpdate(OhlcvDataPoint point, PointChangeAction changeAction)
		{
			// Iterates the array read once here; handlers added or removed meanwhile do not affect
			// this pass.
			foreach (var handler in pointHandlers)
			{
				handler.CallHandler(new OhlcvPointChangeData(point, changeAction));
			}
		}

		/// <summary>
		/// Adds the handler by copying the array; when the previous array was empty,
		/// OnGotInternalSubscribers runs outside the lock. Disposing the returned record removes it
		/// through OnHandlerRecordDisposed.
		/// </summary>
		public override IDisposable SubscribeForUpdates(Action<IPointUpdateData<DateTime, OhlcvDataPoint>> pointHandler)
		{
			var handlerRecord = new PointHandlerRecord<DateTime, OhlcvDataPoint>(pointHandler);
			PointHandlerRecord<DateTime, OhlcvDataPoint>[] curHandlers;
			lock (printSubscriptionSync)
			{
				curHandlers = this.pointHandlers;
				var newHandlers = new PointHandlerRecord<DateTime, OhlcvDataPoint>[curHandlers.Length + 1];
				Array.Copy(curHandlers, newHandlers, curHandlers.Length);
				newHandlers[curHandlers.Length] = handlerRecord;
				this.pointHandlers = newHandlers;
			}
			if (curHandlers.Length == 0) {
				OnGotInternalSubscribers();
			}
			handlerRecord.Disposed += OnHandlerRecordDisposed;
			return handlerRecord;
		}

		/// <summary>
		/// Removes the record by reference and throws if it is not found, e.g. on a second dispose.
		/// Removing index 1 of three copies index 0, then index 2 into position 1; an empty result
		/// calls OnNoMoreInternalSubscribers.
		/// </summary>
		private void OnHandlerRecordDisposed (object sender, EventArgs e) {

			if (sender == null) {
				throw new ArgumentNullException("sender");
			}
			var record = sender as PointHandlerRecord<DateTime, OhlcvDataPoint>;
			if (record == null) {
				throw new InvalidOperationException("Received OnHandlerRecordDisposed event from non-PointHandlerRecord object of type " + sender.GetType());
			}
			PointHandlerRecord<DateTime, OhlcvDataPoint>[] newHandlers;

			lock(printSubscriptionSync) {
				var curHandlers = this.pointHandlers;
				int indexToRemove = -1;
				for (int i = 0; i < curHandlers.Length; i++) {
					if (curHandlers[i] == record) {
						indexToRemove = i;
						break;
					}
				}
				if (indexToRemove == -1) {
					throw new ObjectDisposedException("Received OnHandlerRecordDisposed from already disposed point handler record.");
				}
				newHandlers = new PointHandlerRecord<DateTime, OhlcvDataPoint>[curHandlers.Length - 1];
				if (indexToRemove > 0) {
					Array.Copy(curHandlers, 0, newHandlers, 0, indexToRemove);
				}
				if (indexToRemove < curHandlers.Length - 1) {
					Array.Copy(curHandlers, indexToRemove + 1, newHandlers, indexToRemove, curHandlers.Length - indexToRemove - 1);
				}
				this.pointHandlers = newHandlers;
			}
			if (newHandlers.Length == 0) {
				OnNoMoreInternalSubscribers();
			}
		}

		/// <summary>
		/// The raw timestamp is passed as the update time while X is aligned to its bar start; the
		/// cache may change the point through ref, and Ignore suppresses the update.
		/// </summary>
		protected virtual void HandlePrintData(OhlcvDataPoint point, PrintDataPart dataPart)
		{
			var rawPoint = point.X;
			point = new OhlcvDataPoint(point.X.AlignPrintTime(settings.Interval),
				point.Open, point.High, point.Low, point.Close, point.Volume);
			var changeType = UpdatePointInCache(ref point, rawPoint, dataPart);
			if (changeType == PointChangeAction.Ignore)
			{
				return;
			}
			SendPointUpdate(point, changeType);
		}

		protected virtual void OnGotServerResponse(DataRequest<DateTime, OhlcvDataPoint> dataRequest) { }

		/// <summary>
		/// An id that is not pending is tried as a late answer to a timed-out request.
		/// </summary>
		protected virtual void HandleRequestResult(Guid requestId, DataResultType resultType,
			Func<OhlcvDataPoint[]> getPoints)
		{
			if (SatisfyDataRequest(requestId, resultType, getPoints))
			{
				return;
			}
			HandleForeignRequest(requestId, resultType, getPoints);
		}

		private DateTime GetMarketNow()
		{
			return GetMarketTime(TimeService.GetUtcTime());
		}

		private DateTime GetMarketTime(DateTime utcTime)
		{
			return MarketTimeZones.ConvertUtcToLocalInstrumentTime(utcTime, this.Market);
		}

		/// <summary>
		/// Covered interval runs from MissingStart − Epsilon to the end of the bar holding
		/// MissingEnd (capped at marketNow when aligning), minus Epsilon and capped at marketNow +
		/// 15 minutes. With hourly bars, marketNow 12:30 and alignment to 12:00, 12:59:50 is capped
		/// to 12:45. The interval is then widened to cover the first and last points.
		/// </summary>
		private StoredDataInterval<DateTime, OhlcvDataPoint> BuildDataIntervalFromPoints(OhlcvDataPoint[] points,
			DataRequest<DateTime, OhlcvDataPoint> request, DateTime marketNow)
		{
			var intervalStart = request.MissingStart - Epsilon;

			var prevMonth = alignToMarketNow
				? request.MissingEnd.Min(marketNow)
				: request.MissingEnd;
			var intervalEnd = prevMonth.AlignPrintTime(this.settings.Interval);
			intervalEnd = (this.preciseAggregationInterval.HasValue
				              ? intervalEnd + this.preciseAggregationInterval.Value
				              : intervalEnd.AddMonths(1)) - Epsilon;
			intervalEnd = intervalEnd.Min(marketNow + MaxBarRelevanceTime);

			if (points.Length != 0)
			{
				intervalStart = intervalStart.Min(points[0].X);
				intervalEnd = intervalEnd.Max(points[points.Length - 1].X);
			}
			return new StoredDataInterval<DateTime, OhlcvDataPoint>(intervalStart, intervalEnd, points);
		}

		/// <summary>
		/// Returns false if the id is not pending. Otherwise the request leaves the pending sets:
		/// on a timeout with waitForTimedOutData it is archived, else the response subscription is
		/// dropped once nothing is pending.
		/// </summary>
		private bool SatisfyDataRequest(Guid requestId, DataResultType resultType, Func<OhlcvDataPoint[]> getPoints)
		{
			DataRequest<DateTime, OhlcvDataPoint> request;
			OhlcvDataPoint[] points;

			lock (requestSync)
			{
				if (!requestHash.TryGetValue(requestId, out request))
				{
					return false;
				}

				requestHash.Remove(requestId);
				ongoingRequests.Remove(request);

				if (resultType == DataResultType.Timeout && waitForTimedOutData)
				{
					// Remove later, to prevent problem with timed out and then return request.
					timedOutRequests.Add(requestId, new TimedOutRequestRecord(request));
				}
				else
				{
					if (ongoingRequests.Count == 0 && timedOutRequests.Count == 0 && subscribedForResponse)
					{
						UnsubscribeFromResponse();
						subscribedForResponse = false;
					}
				}
			}
			OnGotServerResponse(request);

			// Results other than Success and EmptySnapshot complete the request with no points and
			// store nothing.
			if (resultType != DataResultType.Success && resultType != DataResultType.EmptySnapshot)
			{
				request.SetResult(null, resultType);
				return true;
			}

			// An empty array is still stored, so the cache records the interval as covered.
			if (resultType == DataResultType.EmptySnapshot || getPoints == null || (points = getPoints()) == null)
			{
				points = new OhlcvDataPoint[0];
			}

			// Market now is taken at the time the request was made, not when the answer arrived.
			var marketNow = GetMarketTime(timeService.GetTimeFromLocalTime(request.UtcRequestTime));
			var dataInterval = BuildDataIntervalFromPoints(points, request, marketNow);

			try
			{
				points = AddPointsIntoCacheAndRequest(dataInterval, request.RequestedStart, request.RequestedEnd,
					request.RequestedStart - dataOverlapInterval, request.RequestedEnd + dataOverlapInterval);
			}
			catch (Exception e)
			{
				// The waiter gets Error before the wrapped exception propagates to whoever
				// delivered the response.
				request.SetResult(null, DataResultType.Error);
				throw new AggregateException("After requesting ticker's " + settings.Ticker + ":" + settings.Interval +
				" data interval [requested = " + request.MissingStart + ", " + request.MissingEnd + "; relevance = " + dataInterval.GetBoundaries() +
				", count = " + points.Length + "] and adding it to the cache, request for original interval [desired = " +
				(request.RequestedStart - dataOverlapInterval) + ", " + (request.RequestedEnd + dataOverlapInterval) + "; lookup = " + request.RequestedStart + ", " + request.RequestedEnd + "] returned error", e);
			}

			bool shouldCallNoMoreSubscribers = false;
			// If this response started the print subscription and no handlers exist,
			// NoMoreSubscribers is raised after the lock is released.
			lock (this.printSubscriptionSync) {
				if (SubscribeForPrintsIfNeeded()) {
					shouldCallNoMoreSubscribers = !HasSubscribers;
				}
			}
			if (shouldCallNoMoreSubscribers) {
				CallNoMoreSubscribers();
			}

			if (points == null || points.Length == 0)
			{
				request.SetResult(null, DataResultType.EmptySnapshot);
				return true;
			}

			request.SetResult(points, DataResultType.Success);
			return true;
		}

		/// <summary>
		/// Only answers to archived timed-out requests are used. Their successful points are cached
		/// without completing the request, which already finished with Timeout.
		/// </summary>
		private void HandleForeignRequest(Guid requestId, DataResultType resultType, Func<OhlcvDataPoint[]> getPoints)
		{
			if (!waitForTimedOutData)
			{
				return;
			}

			TimedOutRequestRecord requestRecord;
			lock (requestSync)
			{
				if (!timedOutRequests.TryGetValue(requestId, out requestRecord))
				{
					return;
				}

				timedOutRequests.Remove(requestId);

				if (ongoingRequests.Count == 0 && timedOutRequests.Count == 0 && subscribedForResponse)
				{
					UnsubscribeFromResponse();
					subscribedForResponse = false;
				}
			}

			var request = requestRecord.Request;

			OhlcvDataPoint[] points;
			if (resultType != DataResultType.Success || getPoints == null || (points = getPoints()) == null)
			{
				return;
			}

			var marketNow = GetMarketTime(timeService.GetTimeFromLocalTime(request.UtcRequestTime));
			var dataInterval = BuildDataIntervalFromPoints(points, request, marketNow);
			AddPointsIntoCache(dataInterval);
		}

		protected abstract void UnsubscribeFromResponse();
		protected abstract void AddPointsIntoCache(StoredDataInterval<DateTime, OhlcvDataPoint> receivedPoints);
		protected abstract OhlcvDataPoint[] AddPointsIntoCacheAndRequest(
			StoredDataInterval<DateTime, OhlcvDataPoint> receivedPoints, DateTime lookupFrom, DateTime lookupTo,
			DateTime desiredFrom, DateTime desiredTo);

		/// <summary>
		/// Runs on the timer thread.
		/// </summary>
		private void RemoveRetiredTimedOtRequests (object state) {
			var now = DateTime.Now;
			lock(this.requestSync) {
				if (timedOutRequests.Count == 0) {
					return;
				}

				// Create copy, because we're gonna change it, maybe.
				foreach (var requestId in new List<Guid>(timedOutRequests.Keys)) {
					var req = timedOutRequests[requestId];
					if (now - req.ArchiveTime >= timedOutRequestRetireTime) {
						timedOutRequests.Remove(requestId);
					}
				}
				// Retiring the last record may leave nothing pending, so the response subscription
				// is dropped here too.
				if (ongoingRequests.Count == 0 && timedOutRequests.Count == 0 && subscribedForResponse) {
					UnsubscribeFromResponse();
					subscribedForResponse = false;
				}
			}
		}

		protected abstract void OnGotInternalSubscribers();
		protected abstract void OnNoMoreInternalSubscribers();

		public event EventHandler GotSubscribers;
		protected void CallGotSubscribers()
		{
			var handler = GotSubscribers;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises GotSubscribers, then ensures prints are subscribed.
		/// </summary>
		protected virtual void OnGotSubscribers()
		{
			CallGotSubscribers();
			SubscribeForPrintsIfNeeded();
		}

		public event EventHandler NoMoreSubscribers;

		protected void CallNoMoreSubscribers()
		{
			var handler = NoMoreSubscribers;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnNoMoreSubscribers()
		{
			CallNoMoreSubscribers();
		}

		/// <summary>
		/// This is called by the unsubscription manager after the delay. The flag check stops
		/// DoUnsubscribeFromPrints from throwing.
		/// </summary>
		public void DelayedUnsubscribe()
		{
			lock (this.printSubscriptionSync) {
				if (this.SubscribedForPrints) {
					DoUnsubscribeFromPrints();
				}
			}
		}

		/// <summary>
		/// Always three minutes.
		/// </summary>
		public TimeSpan UnsubscriptionDelay { get { return unsubscriptionDelay; } }
	}
}
