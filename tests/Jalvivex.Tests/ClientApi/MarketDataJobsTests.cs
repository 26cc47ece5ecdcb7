using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Tests.EndToEnd;
using Jalvivex.TradingServers;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	/// <summary>Market data jobs across a reconnect to the stand-in servers; run alone, as the servers give up their ports and take them again.</summary>
	[CollectionDefinition(nameof(MarketDataJobsTests), DisableParallelization = true)]
	[Collection(nameof(MarketDataJobsTests))]
	public class MarketDataJobsTests
	{
		private class Client : DefaultClient
		{
			public T Get<T>() => Container.Resolve<T>();
		}

		[Fact]
		public void TickersPreparedForTradingAreAskedForAgainWhenTheExecutionServerComesBack()
		{
			var first = new StandInServers();
			var settings = first.Settings;
			using (var client = new Client())
			{
				Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", settings.Port("ServerManager")));
				Assert.Equal(AuthenticationResult.Success, client.AuthService.Authorize("alice", "secret", TradingMode.Simulation));
				var servers = client.ServersMultiplexor;
				Assert.True(SpinWait.SpinUntil(() => servers.ExecutionServerStatus == ServerConnectionStatus.LoggedIn, 20000));
				client.Get<ExecutionWarmUpService>().SubscribeLevel1FromServersIfNeeded("alice", MajorMarkets.USMARKET.ToTradingMarket(TradingMode.Simulation).ToGuid(), "AAPL~US");

				var asked = new ConcurrentQueue<string>();
				client.Get<IBus>().Subscribe<BatchPrepareToTradeRequest>((m, h) => asked.Enqueue(string.Join(",", m.L1List)));
				first.Dispose();
				Assert.True(SpinWait.SpinUntil(() => servers.ExecutionServerStatus != ServerConnectionStatus.LoggedIn, 20000));
				using (new Servers(settings))
					Assert.True(SpinWait.SpinUntil(() => asked.Contains("AAPL~US"), 30000));
			}
		}
	}
}
