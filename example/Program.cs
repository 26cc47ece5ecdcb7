// Example: the client library (001) through DefaultClient against the stand-in trading servers
// (stubs/TradingServers). Usage: Example <login> <password> [symbol] [host] [port].
using System;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Data.NewHistory.Indicators;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Single.FromSingle;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Points;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv;
using Jalvivex.ClientApi.Data.NewHistory.Ohlc;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.TradeSchedule;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

namespace Jalvivex.Example
{
	public static class Program
	{
		/// <summary>
		/// Polls the condition until it returns true, for at most 20000 ms, then throws a
		/// TimeoutException naming what was awaited. Every wait in Main therefore ends the run with
		/// an exception instead of hanging. The condition is checked again on each spin, so it can
		/// read fields that event handlers set on other threads.
		/// </summary>
		private static void Wait(Func<bool> done, string what)
		{
			if (!SpinWait.SpinUntil(done, 20000))
				throw new TimeoutException("No " + what + " within 20 s");
		}

		public static int Main(string[] args)
		{
			// The login and password are required. The symbol, host and port are optional, and a
			// missing one takes the default shown in the usage line. A short argument list exits
			// with code 2, unlike the code 1 used for login failures.
			if (args.Length < 2)
			{
				Console.Error.WriteLine("Usage: Example <login> <password> [symbol=AAPL~US] [host=127.0.0.1] [port=34000]");
				return 2;
			}
			var symbol = args.Length > 2 ? args[2] : "AAPL~US";
			// The using declaration disposes the client on every exit from Main, including the
			// early returns and a TimeoutException thrown by Wait.
			using var client = new DefaultClient();

			// Log in as the terminal's login form does: server manager address, then the user's credentials.
			var error = client.ServersMultiplexor.SetAuthenticationServer(args.Length > 3 ? args[3] : "127.0.0.1", args.Length > 4 ? int.Parse(args[4]) : 34000);
			// A non-null result means the address was refused, and the program stops before trying
			// any credentials.
			if (error != null)
			{
				Console.Error.WriteLine("Server address refused: " + error);
				return 1;
			}
			// Logs in in Simulation mode. Any result other than Success ends the run with code 1.
			var result = client.AuthService.Authorize(args[0], args[1], TradingMode.Simulation);
			Console.WriteLine($"Login {args[0]}: {result}");
			if (result != AuthenticationResult.Success)
				return 1;
			// This login is later the key for every order, position and execution lookup in the
			// trade state.
			var login = client.CurrentUserService.FindLoginSync(TimeSpan.FromSeconds(20));
			// Subscriptions and orders go out only after both the data and the execution
			// connection report LoggedIn.
			Wait(() => client.ServersMultiplexor.DataServerStatus == ServerConnectionStatus.LoggedIn
			           && client.ServersMultiplexor.ExecutionServerStatus == ServerConnectionStatus.LoggedIn, "data and execution servers");
			Console.WriteLine($"Logged in as {login}; data and execution servers connected");

			// Level 1, prints and level 2.
			var data = client.DataService;
			// Stays null until the first level-1 event arrives, and the Wait on level 1 relies on
			// that. The bid it holds later prices the limit order.
			Level1Quote level1 = null;
			var prints = 0;
			var level2Lines = 0;
			EventHandler<Level1QuoteEventArgs> onLevel1 = (s, e) => level1 = e.Level1Quote;
			EventHandler<MarketPrintEventArgs> onPrint = (s, e) =>
			{
				// Every print is counted, but only the first three are written out. The count
				// keeps growing, so the condition prints >= 3 still becomes true.
				if (Interlocked.Increment(ref prints) <= 3)
					Console.WriteLine($"  print {e.Print.Symbol} {e.Print.Size} @ {e.Print.Price} {e.Print.Time:HH:mm:ss}");
			};
			// A snapshot writes its top three lines and adds its full line count. An update adds
			// its number of changes. Any level-2 data at all makes level2Lines positive.
			EventHandler<L2QuoteSnapShotEventArgs> onBook = (s, e) =>
			{
				foreach (var line in e.Snapshot.Quote.Take(3))
					Console.WriteLine($"  level 2 {line.Bid.Size} x {line.Bid.Price} | {line.Ask.Price} x {line.Ask.Size}");
				Interlocked.Add(ref level2Lines, e.Snapshot.Quote.Length);
			};
			EventHandler<L2QuoteUpdateEventArgs> onBookUpdate = (s, e) => Interlocked.Add(ref level2Lines, e.Update.Updates.Count);
			// Level 1 is subscribed and awaited first because the next output line reads level1
			// without a null check.
			data.SubscribeLevel1Quote(symbol, onLevel1);
			Wait(() => level1 != null, "level 1 quote");
			Console.WriteLine($"Level 1 {symbol}: {level1.LongName} bid {level1.Quote.Bid.Price} ask {level1.Quote.Ask.Price} last {level1.LastPrint.Price}");
			data.SubscribeMarketPrint(symbol, onPrint);
			data.SubscribeLevel2Quotes(symbol, onBook, onBookUpdate);
			Wait(() => prints >= 3 && level2Lines > 0, "prints and level 2");
			// Unsubscribes with the same delegate instances that were subscribed.
			data.UnsubscribeMarketPrint(symbol, onPrint);
			data.UnsubscribeLevel2Quotes(symbol, onBook, onBookUpdate);

			// History: five-minute bars of the last days and their 5-bar simple moving average of the close.
			var bars = new DataProviderParameters(typeof(IOhlcDataProvider), new OhlcProviderSettings(symbol, ChartIntervals.Min5, new TradeScheduleEventType[0], false));
			// Builds the chain bars, then close prices, then a 5-period SMA. Each provider's
			// parameters wrap the parameters of its parent.
			var close = new DataProviderParameters(typeof(ClosePriceDataProvider), new ParentDataProviderSettings(bars));
			var sma = (IDataProvider<DateTime, SingleIndicatorDataPoint<DateTime>>)client.HistoryDataManager.GetProvider(new DataProviderParameters(
				typeof(SmaIndicatorDataProvider<DateTime>), new IndicatorDataProviderSettings(new SettingsDictionary { [IndicatorMetadata.ParameterTimePeriodsKey] = 5 }, close)));
			// Uses the same bars parameters that the close-price provider wraps.
			var ohlc = (IDataProvider<DateTime, OhlcDataPoint>)client.HistoryDataManager.GetProvider(bars);
			// The end of the range is the current time in the symbol market's local time. The
			// start is four days earlier.
			var to = MarketTimeZones.ConvertUtcToLocalMarketTime(DateTime.UtcNow, symbol.GetMarket());
			// Task.Result blocks until the history request completes.
			var barsResult = ohlc.GetData(to.AddDays(-4), to).Task.Result;
			var smaResult = sma.GetData(to.AddDays(-4), to).Task.Result;
			Console.WriteLine($"History {symbol} 5 min: {barsResult.ResultType}, {barsResult.Data.Count()} bars; SMA(5): {smaResult.ResultType}, {smaResult.Data.Count()} points");
			// The join on X pairs each bar with the SMA point of the same time, and drops bars
			// that have no SMA point. The last three pairs are printed.
			foreach (var (bar, average) in barsResult.Data.Join(smaResult.Data, b => b.X, a => a.X, (b, a) => (b, a)).TakeLast(3))
				Console.WriteLine($"  {bar.X:MM-dd HH:mm} O {bar.Open} H {bar.High} L {bar.Low} C {bar.Close}  SMA {average.Indicator:F2}");

			// Orders: a limit buy well below the market (rests) and a market buy (fills at the ask).
			var execution = client.CurrentTraderExecutionService;
			// A login with no trader execution service is treated as a manager, and the run ends
			// successfully before any order is sent.
			if (execution == null)
			{
				Console.WriteLine($"{login} is a manager: it trades for its traders, so no orders here (log in as a trader to send some)");
				return 0;
			}
			// The segment is derived from the symbol's market and the trading mode. It is passed
			// both to the order requests and to every trade-state lookup.
			var segment = symbol.GetMarket().ToTradingMarket(client.TradingModeIdentity.TradingMode).ToGuid();
			execution.OrderUpdated += (s, e) => Console.WriteLine($"  order {e.Order.Id} {e.Order.Side} {e.Order.Qty} {e.Order.OrderType} {e.Order.Price}: {e.Order.Status}");
			execution.OrderExecutionArrived += (s, e) => Console.WriteLine($"  execution {e.Execution.ExecutionId}: {e.Execution.Side} {e.Execution.ExecutedQty} @ {e.Execution.ExecutedPrice}");
			execution.PositionChanged += (s, e) => Console.WriteLine($"  position {e.Position.Symbol}: {e.Position.Qnty}");
			var limit = execution.CreateOrderRequest(symbol, segment);
			limit.Side = Side.Buy;
			limit.Qty = 100;
			limit.OrderType = OrderType.Limit;
			// 95% of the bid, rounded to two decimals. Example: a bid of 180.00 gives a limit of
			// 171.00, far enough below the market to rest as New.
			limit.Price = Math.Round(level1.Quote.Bid.Price * 0.95, 2);
			limit.Destination = "SMART";
			execution.SendOrder(limit);
			var market = execution.CreateOrderRequest(symbol, segment);
			market.Side = Side.Buy;
			market.Qty = 100;
			market.OrderType = OrderType.Market;
			market.Destination = "SMART";
			execution.SendOrder(market);
			var state = client.TradeStateProvider;
			// The ?. operators turn an order or position that is not yet known into null. A null
			// never matches, so the wait keeps spinning.
			Wait(() => state.FindOrder(login, limit.OrderId)?.Status == OrderStatus.New && state.FindOrder(login, market.OrderId)?.Status == OrderStatus.Filled
			           && state.FindPosition(login, symbol, segment)?.Qnty > 0, "order statuses and position");
			foreach (var id in new[] { limit.OrderId, market.OrderId })
				Console.WriteLine($"Order {id}: {state.FindOrder(login, id).OrderType} {state.FindOrder(login, id).Status}");
			// Keeps only the executions that belong to the market order.
			foreach (var fill in state.GetAllExecutions(login, symbol.GetMarket(), segment).Where(e => e.Id == market.OrderId))
				Console.WriteLine($"Execution of {fill.Id}: {fill.Side} {fill.ExecutedQty} @ {fill.ExecutedPrice}");
			Console.WriteLine($"Position {symbol}: {state.FindPosition(login, symbol, segment).Qnty}");

			// Cancel what is left.
			execution.CancelActiveOrders();
			// The cancel request is asynchronous, so the program waits until no active orders
			// remain for the symbol and segment.
			Wait(() => !state.GetActiveOrders(login, symbol, segment).Any(), "cancel");
			Console.WriteLine($"Order {limit.OrderId}: {state.FindOrder(login, limit.OrderId).Status}; active orders left: 0");
			// Level 1 is unsubscribed last, after its bid has served as the base for the limit
			// price.
			data.UnsubscribeLevel1Quote(symbol, onLevel1);
			return 0;
		}
	}
}
