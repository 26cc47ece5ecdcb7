/*
 * Checks that client jobs survive the execution server connection dropping and coming back. One
 * test disposes the servers, waits for the client to notice the loss, then starts new servers on
 * the same settings and watches the bus for the client asking again for a ticker it had prepared
 * for trading. The other forces a channel disconnect through the bus and checks that the reloaded
 * trade state still holds one execution and the same position. Both tests reach inner services by
 * resolving them from the client's container.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Tests.EndToEnd;
using Jalvivex.TradingServers;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	/// <summary>Market data and execution jobs across a reconnect to the stand-in servers; run alone, as the servers give up their ports and take them again.</summary>
	[CollectionDefinition(nameof(MarketDataJobsTests), DisableParallelization = true)]
	[Collection(nameof(MarketDataJobsTests))]
	public class MarketDataJobsTests
	{
		/// <summary>
		/// Exposes the client's container, so the tests can resolve inner components such as the
		/// bus and the warm-up service.
		/// </summary>
		private class Client : DefaultClient
		{
			public T Get<T>() => Container.Resolve<T>();
		}

		[Fact]
		public void TickersPreparedForTradingAreAskedForAgainWhenTheExecutionServerComesBack()
		{
			// Not in a using block, because it is disposed midway to drop the connection. Its
			// Settings, holding the ports it found, are kept so that the servers started later
			// listen on the same ports the client reconnects to.
			var first = new StandInServers();
			var settings = first.Settings;
			using (var client = new Client())
			{
				Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", settings.Port("ServerManager")));
				Assert.Equal(AuthenticationResult.Success, client.AuthService.Authorize("alice", "secret", TradingMode.Simulation));
				var servers = client.ServersMultiplexor;
				Assert.True(SpinWait.SpinUntil(() => servers.ExecutionServerStatus == ServerConnectionStatus.LoggedIn, 20000));
				// Marks the ticker as prepared for trading on the US simulation segment; the
				// reconnect should make the client ask for it again.
				client.Get<ExecutionWarmUpService>().SubscribeLevel1FromServersIfNeeded("alice", MajorMarkets.USMARKET.ToTradingMarket(TradingMode.Simulation).ToGuid(), "AAPL~US");

				var asked = new ConcurrentQueue<string>();
				// Each request's L1 list is joined with commas, so asked.Contains matches only a
				// request whose whole list is this one ticker.
				client.Get<IBus>().Subscribe<BatchPrepareToTradeRequest>((m, h) => asked.Enqueue(string.Join(",", m.L1List)));
				first.Dispose();
				// Waiting for the status to leave LoggedIn makes the later check prove a real
				// reconnect, not a connection that never dropped.
				Assert.True(SpinWait.SpinUntil(() => servers.ExecutionServerStatus != ServerConnectionStatus.LoggedIn, 20000));
				using (new Servers(settings))
					Assert.True(SpinWait.SpinUntil(() => asked.Contains("AAPL~US"), 30000));
			}
		}

		/// <summary>The trader's state is reloaded once when the execution server connection comes back.</summary>
		[Fact]
		public void AfterAnExecutionServerReconnectEachExecutionIsKeptOnce()
		{
			using var servers = new StandInServers();
			using var client = new Client();
			Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", servers.Settings.Port("ServerManager")));
			Assert.Equal(AuthenticationResult.Success, client.AuthService.Authorize("alice", "secret", TradingMode.Simulation));
			var multiplexor = client.ServersMultiplexor;
			Assert.True(SpinWait.SpinUntil(() => multiplexor.ExecutionServerStatus == ServerConnectionStatus.LoggedIn && multiplexor.DataServerStatus == ServerConnectionStatus.LoggedIn, 20000));
			var quoted = new ManualResetEventSlim();
			client.DataService.SubscribeLevel1Quote("AAPL~US", (s, e) => quoted.Set());
			// The quote is awaited so the data server is serving the ticker before the market
			// order goes out.
			Assert.True(quoted.Wait(20000));
			var segment = MajorMarkets.USMARKET.ToTradingMarket(TradingMode.Simulation).ToGuid();
			var order = client.CurrentTraderExecutionService.CreateOrderRequest("AAPL~US", segment);
			order.Side = Side.Buy;
			order.Qty = 100;
			order.OrderType = OrderType.Market;
			order.Destination = "SMART";
			client.CurrentTraderExecutionService.SendOrder(order);
			var state = client.TradeStateProvider;
			Assert.True(SpinWait.SpinUntil(() => state.GetAllExecutions("alice", MajorMarkets.USMARKET, segment).Count() == 1, 20000));

			var channel = multiplexor.ExecutionServerInfos.Single();
			// Asks the bus proxy of this execution server's channel, named from its address and
			// port, to drop the connection while the servers keep running.
			client.Get<IBus>().SendTo(new DisconnectChannelMessage(), ChannelNames.GenerateSpecificChannelName(ChannelNames.ExecutionServerChannel, channel.Address, channel.Port));
			Assert.True(SpinWait.SpinUntil(() => multiplexor.ExecutionServerStatus != ServerConnectionStatus.LoggedIn, 10000));
			Assert.True(SpinWait.SpinUntil(() => multiplexor.ExecutionServerStatus == ServerConnectionStatus.LoggedIn, 20000));
			// Gives the state reloaded after the new login time to be processed before the counts
			// below are read.
			Thread.Sleep(1000);

			// A single execution and a position of 100 mean the reload replaced the state rather
			// than adding to it; a duplicated execution would make the count 2.
			Assert.Single(state.GetAllExecutions("alice", MajorMarkets.USMARKET, segment));
			Assert.Equal(100, state.FindPosition("alice", "AAPL~US", segment).Qnty);
		}
	}
}
