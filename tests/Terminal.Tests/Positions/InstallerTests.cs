using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.Common.Time;
using Terminal.Tests.Shell;
using Xunit;

namespace Terminal.Tests.Positions
{
    public class InstallerTests
    {
        [Fact]
        public void AlertsWindowTrayAndHistoryGetTheServiceThatFollowsTheRulesKeptInStorage()
        {
            DesktopContext.Run(typeof(InstallerTests), nameof(AlertsServices));
        }

        public static void AlertsServices()
        {
            var container = new WindsorContainer();
            container.Register(
                Component.For<ISettingsStorage>().Instance(AlertsServiceTests.Fake<ISettingsStorage>()),
                Component.For<IDataService>().Instance(AlertsServiceTests.Fake<IDataService>()),
                Component.For<ICurrentUserService>().Instance(AlertsServiceTests.Fake<ICurrentUserService>()),
                Component.For<ITimeService>().Instance(AlertsServiceTests.Fake<ITimeService>()),
                Component.For<IMetricsSender>().Instance(AlertsServiceTests.Fake<IMetricsSender>()),
                Component.For<AlertsCountMetricSender>());
            container.Install(new TerminalInstaller());

            Assert.Same(container.Resolve<IAlertsService>(), container.Resolve<IAlertEventsProvider>());
            Assert.Same(container.Resolve<IAlertsService>(), container.Resolve<IAlertRulesInspector>());
            Assert.Same(container.Resolve<IAlertRulesStorage>(), container.Resolve<IAlertRulesProvider>());
            Assert.NotNull(container.Resolve<IAlertsHistoryStorage>());
        }
    }
}
