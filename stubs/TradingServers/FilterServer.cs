// Stand-in for the trading servers, which this repository doesn't hold: the filter server (new
// highs and lows for the watch list and scanner). After a token login it keeps each filter
// subscription and, whenever a symbol's price sets a new day high or low, sends the subscriptions
// asking for that event whose parameter ranges the symbol meets a FilterResponse with its values.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;

namespace Jalvivex.TradingServers
{
	public class FilterServer : ProtoServer
	{
		private readonly MarketData market;
		private readonly ConcurrentDictionary<(string Channel, System.Guid Id), FilterSubscriptionRequest> filters =
			new ConcurrentDictionary<(string, System.Guid), FilterSubscriptionRequest>();

		public FilterServer(Settings settings, MarketData market) : base("FS", settings.Host, settings.Port("FilterServer"))
		{
			this.market = market;
			AcceptTokenLogins();
			On<FilterSubscriptionRequest>((m, ch) => { if (SessionOf(ch) != null) filters[(ch, m.RequestId)] = m; });
			On<FilterUnsubscriptionRequest>((m, ch) => filters.TryRemove((ch, m.RequestId), out _));
			market.Ticked += OnTick;
		}

		protected override void OnLoggedOut(string channel, Session session)
		{
			foreach (var key in filters.Keys.Where(k => k.Channel == channel).ToList())
				filters.TryRemove(key, out _);
		}

		private void OnTick(Tick tick)
		{
			if (!tick.NewHigh && !tick.NewLow) return;
			var stats = market.Stats(tick.Symbol).Value;
			var values = new Dictionary<FilterParameter, decimal>
			{
				[FilterParameter.Price] = (decimal)stats.Price, [FilterParameter.TodayVolume] = stats.Volume, [FilterParameter.TodayVolatility] = (decimal)stats.Volatility,
				[FilterParameter.AverageVolume] = stats.AverageVolume, [FilterParameter.LOW] = (decimal)stats.Low
			};
			foreach (var ((channel, id), filter) in filters)
			{
				var events = filter.FilterEvents ?? new List<FilterEventType>();
				if (!(tick.NewHigh && events.Contains(FilterEventType.NewHigh) || tick.NewLow && events.Contains(FilterEventType.NewLow))) continue;
				if ((filter.Parameters ?? new Dictionary<FilterParameter, ParameterRange>()).Any(p => values[p.Key] < p.Value.From || p.Value.To > p.Value.From && values[p.Key] > p.Value.To)) continue;
				Send(new FilterResponse { RequestId = id, Symbol = tick.Symbol, Values = new Dictionary<FilterParameter, decimal>(values) }, channel);
			}
		}

		public override void Dispose()
		{
			market.Ticked -= OnTick;
			base.Dispose();
		}
	}
}
