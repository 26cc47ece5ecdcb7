using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Exec.RiskStatuses;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	public class ManagerJobsTests
	{
		/// <summary>
		/// Each user list window gets its own risk status provider and disposes it when it closes; another open user
		/// list still hears a trader's risk status change (here, the trader blocked by the manager).
		/// </summary>
		[Fact]
		public void ClosingOneUserListLeavesAnotherHearingRiskStatuses()
		{
			using var client = new DefaultClient();
			var closed = client.ResolveAll<IRiskStatusProvider>().Single();
			var open = client.ResolveAll<IRiskStatusProvider>().Single();
			open.SubscribeOnTraderAndMarket(MajorMarkets.USMARKET, "t1", null);
			var changed = new ManualResetEventSlim();
			open.RiskStatusChanged += (s, e) => changed.Set();
			closed.Dispose();

			var blocked = new ImmutableTradingParameters("t1", "t1", "es1", TradingMarkets.RealUSMARKET.ToGuid(), 1000, 500, 100, 300, 200, 3, 1.5, RiskManagementStyle.Intraday, 0, true, 0);
			client.ResolveAll<IMessageHandler<ImmutableTradingParameters>>().Single().Handle(blocked, new Dictionary<string, string[]>());
			Assert.True(changed.Wait(20000));
		}
	}
}
