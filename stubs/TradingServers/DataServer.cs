// Stand-in for the trading servers, which this repository doesn't hold: the data server (DS).
// After a token login it answers subscriptions (level 1 / bid-ask / prints, level 2 snapshot and
// updates, imbalances) and keeps sending while a subscription lasts, and answers symbol lists,
// level 1 snapshots, print history, history bars, the market schedule and news subscriptions (by inner symbol).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;

namespace Jalvivex.TradingServers
{
	public class DataServer : ProtoServer
	{
		private readonly MarketData market;
		/// <summary>Per channel: subscribed level 1, level 2 and news symbols.</summary>
		private readonly ConcurrentDictionary<string, (HashSet<string> L1, HashSet<string> L2, HashSet<string> News)> subscriptions =
			new ConcurrentDictionary<string, (HashSet<string>, HashSet<string>, HashSet<string>)>();

		public DataServer(Settings settings, MarketData market) : base("DS", settings.Host, settings.Port("DataServer"))
		{
			this.market = market;
			AcceptTokenLogins();
			On<DataSubscriptionRequest>((m, ch) => IfLoggedIn(ch, _ =>
			{
				Send(Subscribe(ch, m), ch);
				Snapshot(ch, m);
			}));
			On<BatchDataSubscriptionRequest>((m, ch) => IfLoggedIn(ch, _ =>
			{
				var requests = (m.L1List ?? new List<string>()).Distinct().Select(s => new DataSubscriptionRequest { Symbol = s, Subscribe = true, DataType = DataTypes.L1 })
					.Concat((m.L2List ?? new List<string>()).Distinct().Select(s => new DataSubscriptionRequest { Symbol = s, Subscribe = true, DataType = DataTypes.L2 })).ToList();
				var responses = requests.ToDictionary(r => r, r => Subscribe(ch, r));
				Send(new BatchDataSubscriptionResponse(m, responses.Where(r => r.Key.DataType == DataTypes.L1).ToDictionary(r => r.Key.Symbol, r => r.Value),
					responses.Where(r => r.Key.DataType == DataTypes.L2).ToDictionary(r => r.Key.Symbol, r => r.Value)), ch);
				requests.ForEach(r => Snapshot(ch, r));
			}));
			On<ForceUpdateQuoteSnapShot>((m, ch) => IfLoggedIn(ch, _ => { if (market.IsKnown(m.Symbol)) Send(market.Level1(m.Symbol), ch); }));
			On<MarketLevel1SnapshotRequest>((m, ch) => IfLoggedIn(ch, _ => Send(new MarketLevel1SnapshotResponse
			{
				RequestId = m.RequestId, IsCompleted = true,
				Snapshots = market.Symbols.Where(s => s.GetMarket() == m.Market).Select(market.Level1).ToList()
			}, ch)));
			On<PrintsHistoryRequest>((m, ch) => IfLoggedIn(ch, _ =>
				Send(new PrintsHistoryResponse(m.RequestId, m.Symbol, market.Prints(m.Symbol) ?? new List<MarketPrint>(), m.UserChannel), ch)));
			On<HistoryChartRequest>((m, ch) => IfLoggedIn(ch, _ =>
			{
				var bars = market.Bars(m.Symbol, m.Interval, m.BeginTime, m.EndTime);
				Send(new HistoryChartResponse
				{
					Bars = bars, Symbol = m.Symbol, UserLogin = m.UserLogin, RequestId = m.RequestId, ResultType = RequestResultType.Succeded,
					DataResultType = bars.Count > 0 ? DataResultType.Success : DataResultType.EmptySnapshot
				}, ch);
			}));
			On<MarketScheduleRequest>((m, ch) => IfLoggedIn(ch, _ => Send(new MarketScheduleResponse
			{
				RequestId = m.RequestId, Market = m.Market,
				Events = m.Market == MajorMarkets.USMARKET ? MarketData.Schedule(m.Market, m.BeginTime, m.EndTime) : new List<MarketEvent>()
			}, ch)));
			On<AllSymbolsRequest>((m, ch) => IfLoggedIn(ch, _ =>
			{
				var symbols = market.Instruments(m.Market);
				var hash = string.Join(",", symbols.Select(s => s.Symbol)).Aggregate(17, (h, c) => unchecked(h * 31 + c));
				Send(new AllSymbolsResponse
				{
					RequestId = m.RequestId, Market = m.Market, Hash = hash,
					ResultType = hash == m.CurrentHash ? RequestResultType.NoNewData : RequestResultType.Succeded,
					Snapshot = hash == m.CurrentHash ? null : new AllSymbols { Market = m.Market, Symbols = symbols }
				}, ch);
			}));
			On<TwitterSubscriptionRequest>((m, ch) => IfLoggedIn(ch, _ =>
			{
				// The news window subscribes by the ticker's inner symbol in upper case (AAPL for AAPL~US).
				var data = market.Symbols.Select(market.Data).FirstOrDefault(d => string.Equals(d.Symbol, m.Symbol, StringComparison.OrdinalIgnoreCase));
				if (data == null || !Change(ch, x => x.News, m.Symbol, m.Subscribe) || !m.Subscribe) return;
				for (var i = 0; i < data.News.Length; i++)
					Send(new TweetAdded
					{
						Id = $"{m.Symbol}-{i}", Symbols = new[] { m.Symbol }, Text = data.News[i], UserName = "Market wire", UserLogin = "wire", UserAvatar = string.Empty,
						CreationDate = market.StartedUtc.AddMinutes(-7 * (data.News.Length - i))
					}, ch);
			}));
			market.Ticked += OnTick;
		}

		protected override void OnLoggedOut(string channel, Session session) => subscriptions.TryRemove(channel, out _);

		/// <summary>Adds or removes a symbol in one of the channel's sets; true when the set changed.</summary>
		private bool Change(string channel, Func<(HashSet<string> L1, HashSet<string> L2, HashSet<string> News), HashSet<string>> set, string symbol, bool add)
		{
			var sets = subscriptions.GetOrAdd(channel, _ => (new HashSet<string>(), new HashSet<string>(), new HashSet<string>()));
			lock (sets.L1)
				return add ? set(sets).Add(symbol) : set(sets).Remove(symbol);
		}

		/// <summary>Level 1 and prints share one set, level 2 has its own.</summary>
		private DataSubscriptionResponse Subscribe(string channel, DataSubscriptionRequest request)
		{
			if (!market.IsKnown(request.Symbol))
				return request.ReturnFailedResponse(Strings.T("Unknown symbol {0}", request.Symbol));
			Change(channel, x => request.DataType == DataTypes.L2 ? x.L2 : x.L1, request.Symbol, request.Subscribe);
			return request.ReturnSuccessfulResponse();
		}

		/// <summary>What a new subscription starts with: the book for level 2, the level 1 quote, bid/ask and imbalance otherwise.</summary>
		private void Snapshot(string channel, DataSubscriptionRequest request)
		{
			if (!request.Subscribe || !market.IsKnown(request.Symbol)) return;
			if (request.DataType == DataTypes.L2)
				Send(new L2QuoteSnapShot { Symbol = request.Symbol, Feed = Exchange.Q, Quote = market.Book(request.Symbol) }, channel);
			else
			{
				Send(market.Level1(request.Symbol), channel);
				Send(market.BidAsk(request.Symbol), channel);
				Send(market.Imbalance(request.Symbol), channel);
			}
		}

		/// <summary>Each price move goes to the channels subscribed to the symbol: bid/ask and print for level 1, every tenth move a level 1 quote and an imbalance too; level 2 gets its rows rewritten.</summary>
		private void OnTick(Tick tick)
		{
			foreach (var (channel, sets) in subscriptions)
			{
				bool l1, l2;
				lock (sets.L1)
				{
					l1 = sets.L1.Contains(tick.Symbol);
					l2 = sets.L2.Contains(tick.Symbol);
				}
				if (l1)
				{
					Send(market.BidAsk(tick.Symbol), channel);
					Send(market.LastPrint(tick.Symbol), channel);
					if (tick.Number % 10 == 0)
					{
						Send(market.Level1(tick.Symbol), channel);
						Send(market.Imbalance(tick.Symbol), channel);
					}
				}
				if (l2)
					Send(new L2QuoteUpdateCache
					{
						Symbol = tick.Symbol, Feed = Exchange.Q,
						Updates = market.Book(tick.Symbol).SelectMany((line, i) => new[]
						{
							new L2QuoteUpdatePart { IsBid = true, Index = i, HalfQuote = line.Bid },
							new L2QuoteUpdatePart { IsBid = false, Index = i, HalfQuote = line.Ask }
						}).ToList()
					}, channel);
			}
		}

		public override void Dispose()
		{
			market.Ticked -= OnTick;
			base.Dispose();
		}
	}
}
