/*
 * Runs each client job against trading servers started in-process on loopback ports, logging in
 * through DefaultClient the way the terminal does. StandInServers finds free ports and starts the
 * servers once for the class through the class fixture. Each test builds its own client, waits
 * until the connections it needs report LoggedIn, and then drives one service. The order tests use
 * different logins, so their orders and positions are kept apart. Helpers put every wait under one
 * 20 second limit and fail the test on timeout instead of hanging.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientApi.Data.Listeners;
using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.TradingServers;
using Xunit;

namespace Jalvivex.Tests.EndToEnd
{
	/// <summary>The stand-in trading servers on free loopback ports, shared by the tests of one class.</summary>
	public sealed class StandInServers : IDisposable
	{
		/// <summary>
		/// Three users are configured, one with the Manager role; the constructor fills in the
		/// ports. The order tests log in with other logins, and LogIn expects those logins to
		/// succeed as well.
		/// </summary>
		public readonly Settings Settings = new Settings
		{
			DataFile = Path.Combine(AppContext.BaseDirectory, "data.json"), TickMilliseconds = 100,
			Users = { new UserSetting { Login = "manager", Role = "Manager" }, new UserSetting { Login = "alice" }, new UserSetting { Login = "bob" } }
		};
		private readonly Servers servers;

		public StandInServers()
		{
			// Port 0 lets the system pick a free port for each listener. All listeners are started
			// before any is stopped, so no two names get the same port.
			var listeners = Settings.Ports.Keys.ToDictionary(k => k, k => new TcpListener(IPAddress.Loopback, 0));
			foreach (var (name, listener) in listeners)
			{
				listener.Start();
				Settings.Ports[name] = ((IPEndPoint)listener.LocalEndpoint).Port;
			}
			// The listeners only reserve the numbers; they are stopped before the servers bind the
			// same ports.
			foreach (var listener in listeners.Values) listener.Stop();
			servers = new Servers(Settings);
		}

		/// <summary>
		/// xUnit disposes the fixture once the class's tests have run.
		/// </summary>
		public void Dispose() => servers.Dispose();
	}

	/// <summary>Each client job through DefaultClient, logged in to the stand-in servers as the terminal's login form does.</summary>
	public class EndToEndTests : IClassFixture<StandInServers>
	{
		private const string Aapl = "AAPL~US";
		/// <summary>
		/// One limit for every wait in the class.
		/// </summary>
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
		private readonly StandInServers servers;

		public EndToEndTests(StandInServers servers)
		{
			this.servers = servers;
		}

		/// <summary>
		/// Returns the client whatever the outcome, so the caller checks the result and disposes
		/// the client. The authentication server is set to the ServerManager port first; a non-null
		/// answer from that call fails the test.
		/// </summary>
		private DefaultClient Connect(string login, string password, out AuthenticationResult result, TradingMode mode = TradingMode.Simulation)
		{
			var client = new DefaultClient();
			Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", servers.Settings.Port("ServerManager")));
			result = client.AuthService.Authorize(login, password, mode);
			return client;
		}

		/// <summary>A client logged in with its data and execution servers connected.</summary>
		private DefaultClient LogIn(string login)
		{
			// Login success alone is not enough: the data and execution connections come up after
			// it, so both are waited for.
			var client = Connect(login, "secret", out var result);
			Assert.Equal(AuthenticationResult.Success, result);
			Until(() => client.ServersMultiplexor.DataServerStatus == ServerConnectionStatus.LoggedIn
			            && client.ServersMultiplexor.ExecutionServerStatus == ServerConnectionStatus.LoggedIn);
			return client;
		}

		/// <summary>
		/// SpinUntil polls the condition until it holds or the limit passes; a false result fails
		/// the test.
		/// </summary>
		private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, Timeout));

		/// <summary>
		/// Reading Result after a completed Wait returns at once.
		/// </summary>
		private static T Await<T>(Task<T> task)
		{
			Assert.True(task.Wait(Timeout));
			return task.Result;
		}

		/// <summary>
		/// The segment id follows the client's trading mode, so a real-money client and a
		/// simulation client get different segments.
		/// </summary>
		private static Guid Segment(DefaultClient client) => MajorMarkets.USMARKET.ToTradingMarket(client.TradingModeIdentity.TradingMode).ToGuid();

		/// <summary>
		/// Builds a 100-share order for the ticker on the client's segment and sends it at once;
		/// the returned request carries the OrderId the tests look the order up by.
		/// </summary>
		private static OrderRequest Order(DefaultClient client, Side side, OrderType type, double price = 0)
		{
			var request = client.CurrentTraderExecutionService.CreateOrderRequest(Aapl, Segment(client));
			request.Side = side;
			request.Qty = 100;
			request.OrderType = type;
			request.Price = price;
			request.Destination = "SMART";
			client.CurrentTraderExecutionService.SendOrder(request);
			return request;
		}

		/// <summary>
		/// Subscribes to Level 1 and returns the first bid; TrySetResult lets later quotes arrive
		/// without throwing.
		/// </summary>
		private static double Bid(DefaultClient client)
		{
			var quote = new TaskCompletionSource<Level1Quote>();
			client.DataService.SubscribeLevel1Quote(Aapl, (s, e) => quote.TrySetResult(e.Level1Quote));
			return Await(quote.Task).Quote.Bid.Price;
		}

		[Fact]
		public void LoginGivesTheUserAndItsServersAndAnEmptyPasswordIsRefused()
		{
			// The empty password is tried on a client of its own, which is disposed before the
			// real login.
			using (var refused = Connect("alice", "", out var result))
			{
				Assert.Equal(AuthenticationResult.AccessDenied, result);
				Assert.NotEqual(ServerConnectionStatus.LoggedIn, refused.ServersMultiplexor.ServerManagerStatus);
			}
			// Logs in with a capitalised login, and the user service reports it in lower case.
			using var client = LogIn("Alice");
			Assert.Equal("alice", client.CurrentUserService.FindLoginSync(Timeout));
			Assert.False(client.CurrentUserService.IsManagerSync());
			// The filter and messaging servers are then polled separately.
			Assert.True(client.ServersMultiplexor.WaitAllLoggedIn((int)Timeout.TotalMilliseconds));
			Until(() => client.ServersMultiplexor.FilterServerStatus == ServerConnectionStatus.LoggedIn
			            && client.ServersMultiplexor.MessagingServerStatus == ServerConnectionStatus.LoggedIn);
		}

		[Fact]
		public void Level1QuoteArrivesAndFillsTheCache()
		{
			using var client = LogIn("alice");
			var quote = new TaskCompletionSource<Level1Quote>();
			client.DataService.SubscribeLevel1Quote(Aapl, (s, e) => quote.TrySetResult(e.Level1Quote));
			var level1 = Await(quote.Task);
			Assert.Equal((Aapl, "Apple Inc."), (level1.Symbol, level1.LongName));
			// InRange checks that 1 ≤ bid ≤ ask, so a crossed quote fails the test.
			Assert.InRange(level1.Quote.Bid.Price, 1, level1.Quote.Ask.Price);
			var cached = new TaskCompletionSource<Level1Quote>();
			// The cache is read after the live quote and must answer with the same symbol.
			client.DataService.GetLevel1QuoteFromCache(Aapl, (s, e) => cached.TrySetResult(e.Level1Quote));
			Assert.Equal(Aapl, Await(cached.Task).Symbol);
		}

		[Fact]
		public void Level2BookArrivesAndIsUpdated()
		{
			using var client = LogIn("alice");
			var snapshot = new TaskCompletionSource<L2QuoteSnapShot>();
			var update = new TaskCompletionSource<L2QuoteUpdateCache>();
			client.DataService.SubscribeLevel2Quotes(Aapl, (s, e) => snapshot.TrySetResult(e.Snapshot), (s, e) => update.TrySetResult(e.Update));
			// The snapshot carries ten levels; an update is awaited before the provider's book is
			// read.
			Assert.Equal(10, Await(snapshot.Task).Quote.Length);
			Await(update.Task);
			var book = client.ResolveAll<Jalvivex.ClientApi.Data.ILevel2Provider>().Single().GetLevel2QuoteSnapshotList(Aapl).Single().Quote;
			Assert.True(book[0].Bid.Price < book[0].Ask.Price);
			// Across the levels, bids must fall and asks must rise.
			Assert.Equal(book.Select(l => l.Bid.Price).OrderByDescending(p => p), book.Select(l => l.Bid.Price));
			Assert.Equal(book.Select(l => l.Ask.Price).OrderBy(p => p), book.Select(l => l.Ask.Price));
		}

		[Fact]
		public void TimeAndSalesGetsThePrintHistoryAndLivePrints()
		{
			using var client = LogIn("alice");
			var history = new TaskCompletionSource<PrintsHistoryResponse>();
			client.DataService.RequestHistory(Aapl, (s, e) => history.TrySetResult(e.Response));
			var prints = Await(history.Task).Prints;
			// At least 20 past prints, all for the ticker; the live print must then be no older
			// than the newest of them.
			Assert.True(prints.Count >= 20);
			Assert.All(prints, p => Assert.Equal(Aapl, p.Symbol));
			var live = new TaskCompletionSource<MarketPrint>();
			client.DataService.SubscribeMarketPrint(Aapl, (s, e) => live.TrySetResult(e.Print));
			var print = Await(live.Task);
			Assert.True(print.Price > 0 && print.Size > 0);
			Assert.True(print.Time >= prints.Max(p => p.Time));
		}

		[Fact]
		public void SymbolsOfTheMarketAreKnown()
		{
			using var client = LogIn("alice");
			// The ticker list fills in after login, so it is polled until it holds at least five
			// entries; an unknown symbol gives null.
			Until(() => client.SymbolsService.GetGlobalTickerList().Count >= 5);
			Assert.Equal("Microsoft Corporation", client.SymbolsService.FindTickerDescription("MSFT~US").Name);
			Assert.Null(client.SymbolsService.FindTickerDescription("NONE~US"));
		}

		[Fact]
		public void MarketScheduleGivesTheTradingSessionOfEachWeekday()
		{
			using var client = LogIn("alice");
			var cache = client.MarketScheduleCacheManager.GetCache(MajorMarkets.USMARKET);
			var monday = new DateTime(2024, 3, 4);
			// EnsureTimeInterval returns a wait handle while the range is loading, and null when
			// it needs no wait; the ?? true treats null as ready.
			Assert.True(cache.EnsureTimeInterval(monday, monday.AddDays(7))?.WaitOne(Timeout) ?? true);
			var sessions = cache.GetPhases(monday, monday.AddDays(7)).Where(p => p.Type == TradeScheduleEventType.Trading).ToList();
			// One trading phase for each of the five weekdays, each opening at 9:30 once its UTC
			// time is converted to market time.
			Assert.Equal(5, sessions.Count);
			Assert.All(sessions, p => Assert.Equal(new TimeSpan(9, 30, 0), MarketTimeZones.ConvertUtcToLocalMarketTime(p.Time, MajorMarkets.USMARKET).TimeOfDay));
			// Hour 17 on the Monday, as passed, falls in the post-market phase.
			Assert.Equal(TradeScheduleEventType.PostMarket, cache.GetPhase(monday.AddHours(17))?.Type);
		}

		[Fact]
		public void HistoryBarsCarryAMovingAverageOfTheirCloses()
		{
			using var client = LogIn("alice");
			// A chain of three providers: five-minute bars, their close prices, and a five-period
			// SMA over those closes. Each one names its parent through its settings, and the
			// manager builds each from its parameters.
			var bars = new DataProviderParameters(typeof(IOhlcDataProvider), new OhlcProviderSettings(Aapl, ChartIntervals.Min5, new TradeScheduleEventType[0], false));
			var close = new DataProviderParameters(typeof(ClosePriceDataProvider), new ParentDataProviderSettings(bars));
			var sma = new DataProviderParameters(typeof(SmaIndicatorDataProvider<DateTime>),
				new IndicatorDataProviderSettings(new SettingsDictionary { [IndicatorMetadata.ParameterTimePeriodsKey] = 5 }, close));
			// Up to the start of today: the bars of the last days are history, no live bar from today's prints.
			var to = MarketTimeZones.ConvertUtcToLocalMarketTime(DateTime.UtcNow, MajorMarkets.USMARKET).Date;
			// Both requests cover the five days before today's date in market-local time.
			var ohlc = Await(((IDataProvider<DateTime, OhlcDataPoint>)client.HistoryDataManager.GetProvider(bars)).GetData(to.AddDays(-5), to).Task).Data.ToList();
			var averages = Await(((IDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>>)client.HistoryDataManager.GetProvider(sma)).GetData(to.AddDays(-5), to).Task).Data.ToList();
			// More than 78 five-minute bars, that is more than 390 minutes of bars, every close
			// within its bar's range.
			Assert.True(ohlc.Count > 78);
			Assert.All(ohlc, b => Assert.InRange(b.Close, b.Low, b.High));
			// A five-period average needs five closes, so the first one falls on the fifth bar:
			// the averages' times are the bars' times with the first four skipped.
			Assert.Equal(ohlc.Skip(4).Select(b => b.X), averages.Select(a => a.X));
			// Worked: average i is the mean of closes i through i + 4, compared to six decimal
			// places.
			Assert.All(averages.Select((a, i) => (a.Indicator, ohlc.Skip(i).Take(5).Average(b => b.Close))), p => Assert.Equal(p.Item2, p.Indicator, 6));
		}

		[Fact]
		public void MarketOrderIsFilledIntoAPosition()
		{
			// A login of its own, so this test's executions and positions are the only ones
			// counted.
			using var client = LogIn("filler");
			var service = client.CurrentTraderExecutionService;
			var execution = new TaskCompletionSource<Execution>();
			var position = new TaskCompletionSource<Position>();
			service.OrderExecutionArrived += (s, e) => execution.TrySetResult(e.Execution);
			// Only a non-zero position is taken, skipping any change that still shows zero.
			service.PositionChanged += (s, e) => { if (e.Position.Qnty != 0) position.TrySetResult(e.Position); };
			Bid(client); // the risk rules price a market order at the quote
			var order = Order(client, Side.Buy, OrderType.Market);
			// The first execution carries the order's id and the full 100 shares.
			Assert.Equal((order.OrderId, 100L), (Await(execution.Task).Id, execution.Task.Result.ExecutedQty));
			Assert.Equal(100, Await(position.Task).Qnty);
			// The order's status is polled because the trade state can update after the events
			// have fired.
			Until(() => client.TradeStateProvider.FindOrder("filler", order.OrderId)?.Status == OrderStatus.Filled);
			Assert.Equal(100, client.TradeStateProvider.FindPosition("filler", Aapl, Segment(client)).Qnty);
		}

		[Fact]
		public void RestingLimitOrderIsCancelled()
		{
			using var client = LogIn("canceller");
			// Priced at 90% of the bid and rounded to two decimals, so the buy limit stays below
			// the market and rests.
			var order = Order(client, Side.Buy, OrderType.Limit, Math.Round(Bid(client) * 0.9, 2));
			var state = client.TradeStateProvider;
			// Waits for New, so the cancel meets a live order.
			Until(() => state.FindOrder("canceller", order.OrderId)?.Status == OrderStatus.New);
			client.CurrentTraderExecutionService.CancelOrderById(order.OrderId);
			Until(() => state.FindOrder("canceller", order.OrderId).Status == OrderStatus.Canceled);
			// No active orders remain for the ticker after the cancel.
			Assert.Empty(state.GetActiveOrders("canceller", Aapl, Segment(client)));
		}

		[Fact]
		public void RestingLimitOrderIsReplacedAtANewPrice()
		{
			using var client = LogIn("replacer");
			var price = Math.Round(Bid(client) * 0.9, 2);
			var order = Order(client, Side.Buy, OrderType.Limit, price);
			var state = client.TradeStateProvider;
			Until(() => state.FindOrder("replacer", order.OrderId)?.Status == OrderStatus.New);
			// Replaces at one below the old price with quantity argument 0; the replacement then
			// shows quantity 100.
			client.CurrentTraderExecutionService.ReplaceOrder(order.OrderId, price - 1, 0);
			// A replace shows up as the old order cancelled plus a new active order with its own
			// id.
			Until(() => state.FindOrder("replacer", order.OrderId).Status == OrderStatus.Canceled
			            && state.GetActiveOrders("replacer", Aapl, Segment(client)).Any());
			var replacement = state.GetActiveOrders("replacer", Aapl, Segment(client)).Single();
			Assert.NotEqual(order.OrderId, replacement.Id);
			Assert.Equal((price - 1, 100L, OrderStatus.New), (replacement.Price, replacement.Qty, replacement.Status));
		}

		[Fact]
		public void ManagerGetsTheUsersList()
		{
			using var client = LogIn("manager");
			Assert.True(client.CurrentUserService.IsManagerSync());
			// The user list arrives after login, so it is polled.
			var users = client.ResolveAll<IUserService>().Single();
			Until(() => users.Users.Any(u => u.Login == "alice") && users.Users.Any(u => u.Login == "bob"));
			// A user configured without a role reads as a trader.
			Assert.Equal(UserRole.Trader, users["bob"].Role);
		}

		[Fact]
		public void ChatMessageIsDelivered()
		{
			using var alice = LogIn("alice");
			using var bob = LogIn("bob");
			// The handler is attached and the message sent only after both messaging connections
			// are logged in.
			Until(() => alice.ServersMultiplexor.MessagingServerStatus == ServerConnectionStatus.LoggedIn
			            && bob.ServersMultiplexor.MessagingServerStatus == ServerConnectionStatus.LoggedIn);
			var arrived = new TaskCompletionSource<MessageRecord>();
			bob.ResolveAll<IJabberMessagesProvider>().Single().MessageArrived += (s, e) => arrived.TrySetResult(e.Message);
			alice.ResolveAll<IMessageSendingService>().Single().Send("bob", "hello bob");
			var message = Await(arrived.Task);
			Assert.Equal(("alice", "hello bob"), (message.Sender, message.Body));
		}

		/// <summary>
		/// Keeps the first added tweet and ignores deletions.
		/// </summary>
		private class Tweets : ITweetListener
		{
			public readonly TaskCompletionSource<TweetAdded> Added = new TaskCompletionSource<TweetAdded>();
			public void HandleTweetAdded(TweetAdded data) => Added.TrySetResult(data);
			public void HandleTweetDeleted(TweetDeleted data) { }
		}

		[Fact]
		public void NewsOfASymbolArrive()
		{
			using var client = LogIn("alice");
			var tweets = new Tweets();
			// as the news window subscribes: by the ticker's inner symbol in upper case
			client.NewsService.SubscribeToTwitter("AAPL", tweets);
			var tweet = Await(tweets.Added.Task);
			// The tweet lists the symbol without the market suffix.
			Assert.Contains("AAPL", tweet.Symbols);
			Assert.Contains("Apple", tweet.Text);
		}

		[Fact]
		public void AManagersTradersNativeAccountsAskedForAtTheLoginAreKnownToAWindowOpenedLater()
		{
			// Real-money mode, unlike the other tests; only login success is checked, not the data
			// or execution connections.
			using var client = Connect("manager", "secret", out var result, TradingMode.RealMoney);
			Assert.Equal(AuthenticationResult.Success, result);
			// the manager's traders have arrived, as before the orders, executions and positions windows open
			Until(() => client.ResolveAll<MultipleUsersProvider>().Single().ContainedUsers.Any(u => u.Login == "alice"));

			// Resolved only after the traders have arrived, as a window opened later would be. The
			// account id is polled until it matches the one configured for the trader on the
			// real-money segment.
			var accounts = client.ResolveAll<INativeAccountIdProvider>().Single();
			var segment = MajorMarkets.USMARKET.ToTradingMarket(TradingMode.RealMoney).ToGuid();
			string account = null;
			Until(() => accounts.TryGetNativeAccountId("alice", segment, out account) && account == "ACC-ALICE");
		}
	}
}
