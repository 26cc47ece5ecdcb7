using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.RiskStatuses;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Xunit;

namespace Jalvivex.Tests.EndToEnd
{
	public class ManagerRiskStatusTests : IClassFixture<StandInServers>
	{
		private readonly StandInServers servers;

		public ManagerRiskStatusTests(StandInServers servers)
		{
			this.servers = servers;
		}

		/// <summary>
		/// As a user list follows a trader it has no trader state for yet: the trader's parameters from the stand-in keep
		/// an untouched trader within risk limits (its autoflat line lies below the stop loss, not at zero loss).
		/// </summary>
		[Fact]
		public void AManagersTraderWhoHasNotTradedIsWithinRiskLimits()
		{
			using var client = new DefaultClient();
			Assert.Null(client.ServersMultiplexor.SetAuthenticationServer("127.0.0.1", servers.Settings.Port("ServerManager")));
			var statuses = client.ResolveAll<IRiskStatusProvider>().Single();
			statuses.SubscribeOnTraderAndMarket(MajorMarkets.USMARKET, "alice", null);
			var status = (TraderRiskStatus?)null;
			var changed = new ManualResetEventSlim();
			statuses.RiskStatusChanged += (s, e) => { status = e.RiskStatus.RiskStatus; changed.Set(); };

			Assert.Equal(AuthenticationResult.Success, client.AuthService.Authorize("manager", "secret", TradingMode.Simulation));
			Assert.True(changed.Wait(20000));
			Assert.Equal(TraderRiskStatus.WithinRiskLimits, status);
		}
	}
}
