using System;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Jalvivex.ClientApi;
using Jalvivex.ClientTerminal;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Tickers;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Terminal.Tests.Shell;
using Xunit;

namespace Terminal.Tests.Framework
{
    public class ServicesTests
    {
        /// <summary>
        /// The ticker search indexes the symbol lists that arrive after it is made, the links follow the windows added
        /// after the main window's first show, the alerts history records the alerts fired after it is made: they are made
        /// with the container, as the program builds it, before the login, not by the first window (or tray) that asks for them.
        /// </summary>
        [Fact]
        public void TickerSearchLinksAndAlertsHistoryAreMadeAtTheStart()
        {
            Assert.Empty((string[])DesktopContext.Run(typeof(ServicesTests), nameof(MadeLater)));
        }

        public static string[] MadeLater()
        {
            var container = new WindsorContainer();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Install(new ClientApiInstaller(Product.Terminal), new DefaultInstaller(), new JalvivexApiInstaller("Jalvivex Terminal"),
                new TerminalInstaller(Path.Combine(Path.GetTempPath(), "settings.xml")));
            return new[] { typeof(ITickerManager), typeof(ILinkManager), typeof(IAlertsHistoryStorage) }
                .Where(t => container.Kernel.GetHandler(t).ComponentModel.Configuration?.Attributes["startable"] != bool.TrueString)
                .Select(t => t.Name).ToArray();
        }
    }
}
