/*
 * Sends named metric values to the metrics server over the bus, tagged with this machine's name
 * and the current user's login. The base listener reports logins and logouts on the metrics server
 * channel. Each login marks the bus sender as logged in and looks up the user, and each logout
 * clears the stored login. SendMetric silently drops values while no login is stored, so metrics
 * sent before a login with a known user, or after a logout, are lost.
 */
using System.Collections.Generic;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using NLog;

namespace Jalvivex.ClientApi.Service
{
    public class MetricsSender : ServerLoggedInListener, IMetricsSender
    {
        private readonly ICurrentUserService userService;
        private readonly LoggedInBusSender busSender;

        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        
        private readonly string computerName = System.Environment.MachineName;
        private string userLogin;

        public MetricsSender(IBus bus, ICurrentUserService userService, IServersMultiplexor serversMultiplexor)
            : base(serversMultiplexor, new[] { "MetricsServer" })
        {
            this.userService = userService;
            busSender = new LoggedInBusSender(bus, "MetricsServer");
        }
        
        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities)
        {
            busSender.OnServerLoggedInChanged(serverChannelName, true);
            var user = userService.FindCurrentUserSync();
            // When no current user is found, the stored login is left as it was, so while it is
            // null every metric is dropped even though the bus sender is marked as logged in.
            if (user == null)
            {
                logger.Error("Can't send metric because of find login task failure");
                return;
            }

            userLogin = user.Login;
        }

        protected override void HandleServerNotLoggedIn(string serverChannelName)
        {
            busSender.OnServerLoggedInChanged(serverChannelName, false);
            userLogin = null;
        }

        public void SendMetric(string metricName, double metricValue)
        {
            if (userLogin == null)
                return;

            var metricsMessage = new MetricsMessage()
                {
                    ComputerName = computerName,
                    MetricName = metricName,
                    MetricValue = metricValue,
                    UserLogin = userLogin
                };
            busSender.SendTo(metricsMessage);
        }
    }
}
