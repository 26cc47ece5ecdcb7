using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Tests.EndToEnd;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	/// <summary>The trader's state reloaded when the execution server connection comes back; run with the other reconnect tests.</summary>
	[Collection(nameof(MarketDataJobsTests))]
	public class ExecutionReloadTests
	{
		private class Client : DefaultClient
		{
			public T Get<T>() => Container.Resolve<T>();
		}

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
			client.Get<IBus>().SendTo(new DisconnectChannelMessage(), ChannelNames.GenerateSpecificChannelName(ChannelNames.ExecutionServerChannel, channel.Address, channel.Port));
			Assert.True(SpinWait.SpinUntil(() => multiplexor.ExecutionServerStatus != ServerConnectionStatus.LoggedIn, 10000));
			Assert.True(SpinWait.SpinUntil(() => multiplexor.ExecutionServerStatus == ServerConnectionStatus.LoggedIn, 20000));
			Thread.Sleep(1000);

			Assert.Single(state.GetAllExecutions("alice", MajorMarkets.USMARKET, segment));
			Assert.Equal(100, state.FindPosition("alice", "AAPL~US", segment).Qnty);
		}
	}
}
