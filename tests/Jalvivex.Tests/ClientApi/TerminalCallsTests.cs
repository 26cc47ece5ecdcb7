using System;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Tests.EndToEnd;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	/// <summary>
	/// Services of the client library that the terminal first reaches for from a window, after the login: what they ask the
	/// servers for at the login is there all the same.
	/// </summary>
	public class TerminalCallsTests : IClassFixture<StandInServers>
	{
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
		private readonly StandInServers servers;

		public TerminalCallsTests(StandInServers servers)
		{
			this.servers = servers;
		}

		private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, Timeout));

		[Fact]
		public void AManagersTradersNativeAccountsAskedForAtTheLoginAreKnownToAWindowOpenedLater()
		{
			using var client = new DefaultClient();
			Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", servers.Settings.Port("ServerManager")));
			Assert.Equal(AuthenticationResult.Success, client.AuthService.Authorize("manager", "secret", TradingMode.RealMoney));
			// the manager's traders have arrived, as before the orders, executions and positions windows open
			Until(() => client.ResolveAll<MultipleUsersProvider>().Single().ContainedUsers.Any(u => u.Login == "alice"));

			var accounts = client.ResolveAll<INativeAccountIdProvider>().Single();
			var segment = MajorMarkets.USMARKET.ToTradingMarket(TradingMode.RealMoney).ToGuid();
			string account = null;
			Until(() => accounts.TryGetNativeAccountId("alice", segment, out account) && account == "ACC-ALICE");
		}
	}
}
