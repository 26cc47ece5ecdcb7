// Stand-in for the trading servers, which this repository doesn't hold: the metrics server. After
// a token login it accepts the client's metrics and counts them.
using System.Threading;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.TradingServers
{
	public class MetricsServer : ProtoServer
	{
		private long received;

		public MetricsServer(Settings settings) : base("MT", settings.Host, settings.Port("MetricsServer"))
		{
			AcceptTokenLogins();
			On<MetricsMessage>((m, ch) =>
			{
				if (SessionOf(ch) != null && Interlocked.Increment(ref received) % 100 == 1)
					Log.Info(Name, $"{received} metrics received, last: {m.MetricName}={m.MetricValue} from {m.UserLogin}");
			});
		}
	}
}
