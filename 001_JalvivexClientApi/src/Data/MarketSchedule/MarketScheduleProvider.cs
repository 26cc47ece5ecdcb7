/*
 * Sends market schedule requests over the message bus and routes the responses. Each request goes
 * to the data server with a Guid, and its callback is kept under that id; Handle passes a response
 * with an empty RequestId to the per-market handlers registered through Subscribe, and any other
 * response to the callback for its id. Responses to requests are also merged into a per-market
 * event list that GetEvents and GetCurrentMarketPhase read under a lock on that dictionary. Start
 * must be called before any response is received, and Stop unsubscribes again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Config.Enums;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.ClientApi.Data.MarketSchedule
{
	public class MarketScheduleProvider : IMarketScheduleProvider, IMessageHandler<MarketScheduleResponse>
	{
		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		private readonly IBus bus;
		/// <summary>
		/// Callbacks keyed by request id; a response whose id is not present here is ignored.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, Action<MarketScheduleRequestResult>> callbacks = new ConcurrentDictionary<Guid, Action<MarketScheduleRequestResult>>();
		/// <summary>
		/// Events merged from request responses, per market; pushed updates are not added here.
		/// </summary>
		private readonly Dictionary<MajorMarkets, List<TradeScheduleEvent>> events = new Dictionary<MajorMarkets, List<TradeScheduleEvent>>();
		private readonly object subscriptionHandlerSync = new object();
		private readonly Dictionary<MajorMarkets, List<Action<List<TradeScheduleEvent>>>> handlers =
			new Dictionary<MajorMarkets, List<Action<List<TradeScheduleEvent>>>>();

		public MarketScheduleProvider(IBus bus)
		{
			this.bus = bus;
		}

		/// <summary>
		/// Generates the request id and returns it so the caller can later pass it to
		/// CancelRequest.
		/// </summary>
		public Guid GetEvents(MajorMarkets market, DateTime start, DateTime? end, Action<MarketScheduleRequestResult> callback)
		{
			var requestId = Guid.NewGuid();
			GetEvents(market, start, end, callback, requestId);

			return requestId;
		}

		public void GetEvents(MajorMarkets market, DateTime start, DateTime? end, Action<MarketScheduleRequestResult> callback, Guid requestId)
		{
			// Ids must be unique among pending callbacks; a duplicate throws before anything is
			// sent.
			if (!callbacks.TryAdd(requestId, callback))
			{
				throw new InvalidOperationException($"Couldn't add callback for the MarketScheduleRequest with the same requestId {requestId}");
			}

			var request = new MarketScheduleRequest
			{
				BeginTime = start,
				EndTime = end,
				Market = market,
				RequestId = requestId
			};

			bus.SendTo(request, "DataServer");

			logger.Debug("MarketScheduleRequest has been sent to DataServer: {0}", request);
		}

		public void CancelRequest(Guid id)
		{
			// Throws when the id has no callback, whether it was never added or was already
			// removed.
			if (!callbacks.TryRemove(id, out _))
			{
				throw new InvalidOperationException($"Callback for the request {id} was already removed");
			}
		}

		public void Start()
		{
			bus.Subscribe(this, ChannelNames.IsFromDataServer);
		}

		public void Stop()
		{
			bus.Unsubscribe<MarketScheduleResponse>(this, ChannelNames.IsFromDataServer);
		}

		public List<TradeScheduleEvent> GetEvents(MajorMarkets market, DateTime start, DateTime end)
		{
			lock (events)
			{
				if (!events.ContainsKey(market))
				{
					return null;
				}

				// Bounds are inclusive; returns null for a market with no stored response,
				// otherwise matching events in the order they were stored.
				return events[market].Where(e => e.Time >= start && e.Time <= end).ToList();
			}
		}

		public void Handle(MarketScheduleResponse message, IDictionary<string, string[]> headers)
		{
			logger.Debug("Got MarketScheduleResponse {0}", message);

			if (message.RequestId == Guid.Empty)
			{
				HandleScheduleUpdate(message);
			}
			else
			{
				// Ignore irrelevant responses
				if (!callbacks.TryGetValue(message.RequestId, out var callback))
				{
					return;
				}

				var resultEvents = new List<TradeScheduleEvent>();

				// No events or an unknown market yields an empty result and leaves the stored
				// events untouched.
				if (message.Events == null || message.Events.Count == 0 || message.Market == MajorMarkets.Unknown)
				{
					callback(new MarketScheduleRequestResult(message.RequestId, resultEvents));
					return;
				}

				lock (events)
				{
					// The first response for a market is stored as a copy of the converted list;
					// later ones append only events the list does not already contain, while the
					// callback still gets every event from the message.
					if (!events.ContainsKey(message.Market))
					{
						resultEvents = message.Events.ConvertAll(ConvertFromDto);
						events[message.Market] = new List<TradeScheduleEvent>(resultEvents);
					}
					else
					{
						foreach (var dtoEvent in message.Events)
						{
							var tickEvent = ConvertFromDto(dtoEvent);
							resultEvents.Add(tickEvent);

							if (!events[message.Market].Contains(tickEvent))
							{
								events[message.Market].Add(tickEvent);
							}
						}
					}
				}

				callback(new MarketScheduleRequestResult(message.RequestId, resultEvents));
			}
		}

		private void HandleScheduleUpdate(MarketScheduleResponse message)
		{
			Action<List<TradeScheduleEvent>>[] handlersCopy;

			lock (subscriptionHandlerSync)
			{
				if (!handlers.TryGetValue(message.Market, out var list))
				{
					return;
				}
				
				// Handlers are copied under the lock and called outside it, so a handler can
				// subscribe or dispose its record during dispatch without changing this loop.
				handlersCopy = list.ToArray();
			}

			var results = message.Events.Select(ConvertFromDto).ToList();
			foreach (var handler in handlersCopy)
			{
				handler(results);
			}
		}

		private TradeScheduleEvent ConvertFromDto(MarketEvent marketEvent)
		{
			return new TradeScheduleEvent(marketEvent.Type, marketEvent.Time);
		}

		public IDisposable Subscribe(MajorMarkets market, Action<IEnumerable<TradeScheduleEvent>> handler)
		{
			var record = new MarketScheduleHandlerRecord(handler, market);

			lock (subscriptionHandlerSync)
			{
				if (!handlers.TryGetValue(market, out var list))
				{
					// A market's list is created on its first subscription and kept even after it
					// becomes empty.
					handlers.Add(market, list = new List<Action<List<TradeScheduleEvent>>>());
				}

				list.Add(handler);
			}

			// When the record raises Disposed, the handler is removed from its market's list.
			record.Disposed += OnHandlerRecordDisposed;

			return record;
		}

		public TradeScheduleEvent? GetCurrentMarketPhase(MajorMarkets market)
		{
			lock (events)
			{
				if (!events.ContainsKey(market) || events[market].Count == 0)
				{
					return null;
				}

				var now = DateTime.UtcNow;
				// Picks the latest stored event strictly before the current UTC time.
				return events[market].Where(e => e.Time < now).OrderBy(e => e.Time).LastOrDefault();
			}
		}

		private void OnHandlerRecordDisposed(object sender, EventArgs e)
		{
			if (sender == null) throw new ArgumentNullException(nameof(sender));

			var handlerRecord = sender as MarketScheduleHandlerRecord;
			if (handlerRecord == null)
			{
				// Only records created by Subscribe are expected as senders; a sender of any other
				// type throws.
				throw new InvalidOperationException($"Received OnHandlerRecordDisposed event from non-MarketScheduleHandlerRecord object of type {sender.GetType()}");
			}

			lock (subscriptionHandlerSync)
			{
				if (!handlers.TryGetValue(handlerRecord.Market, out var list))
				{
					return;
				}

				list.Remove(handlerRecord.MarketScheduleHandler);
			}
		}
	}
}
