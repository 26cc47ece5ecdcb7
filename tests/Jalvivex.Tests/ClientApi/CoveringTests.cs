using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Tests.EndToEnd;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	public class CoveringTests : IClassFixture<StandInServers>
	{
		private const string Aapl = "AAPL~US";
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
		private readonly StandInServers servers;

		public CoveringTests(StandInServers servers)
		{
			this.servers = servers;
		}

		/// <summary>
		/// SpinUntil returns false once Timeout passes without the condition holding, and the
		/// assert turns that into a failure.
		/// </summary>
		private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, Timeout));

		[Fact]
		public void ACoveringOrderThatFailsToSendLeavesItsSymbolOpenToOrders()
		{
			using var client = new DefaultClient();
			Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", servers.Settings.Port("ServerManager")));
			Assert.Equal(AuthenticationResult.Success, client.AuthService.Authorize("coverer", "secret", TradingMode.Simulation));
			Until(() => client.ServersMultiplexor.ExecutionServerStatus == ServerConnectionStatus.LoggedIn);
			var quote = new TaskCompletionSource<Level1Quote>();
			client.DataService.SubscribeLevel1Quote(Aapl, (s, e) => quote.TrySetResult(e.Level1Quote));
			Assert.True(quote.Task.Wait(Timeout)); // the risk rules price a market order at the quote
			var service = client.CurrentTraderExecutionService;
			var segment = MajorMarkets.USMARKET.ToTradingMarket(client.TradingModeIdentity.TradingMode).ToGuid();
			OrderRequest Send(Side side)
			{
				var request = service.CreateOrderRequest(Aapl, segment);
				(request.Side, request.Qty, request.OrderType, request.Destination) = (side, 100, OrderType.Market, "SMART");
				service.SendOrder(request);
				return request;
			}
			var buy = Send(Side.Buy);
			Until(() => client.TradeStateProvider.FindOrder("coverer", buy.OrderId)?.Status == OrderStatus.Filled
			            && client.TradeStateProvider.FindPosition("coverer", Aapl, segment)?.Qnty == 100);

			// NYSE takes only limit orders, so the covering market order is refused before it is sent
			client.ResolveAll<IExecutionCommandService>().Single().SetDefaultDestination(MajorMarkets.USMARKET, "NYSE");
			Assert.Equal(RejectReasons.InvalidOrderType, service.CoverPositionForTicker(Aapl, segment));

			// The position falling from 100 to 0 shows that the refused cover did not stop further
			// orders on AAPL.
			Send(Side.Sell);
			Until(() => client.TradeStateProvider.FindPosition("coverer", Aapl, segment).Qnty == 0);
		}
	}
}
