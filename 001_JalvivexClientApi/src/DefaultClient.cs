/*
 * Builds a client facade over a Castle Windsor container: the constructor configures the container
 * and runs the installers, and each service property resolves its interface from that container on
 * every read. The parameterless constructor installs ClientApiInstaller for the chosen product,
 * DefaultInstaller and JalvivexApiInstaller. DefaultInstaller leaves transport and storage empty
 * and registers only core components. After Dispose the container is gone, so nothing else on the
 * client can be used.
 */
using System;
using Jalvivex.Common.Data;
using Jalvivex.ClientApi.ActivityLogger;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Castle.MicroKernel.Handlers;
using Jalvivex.Config;
using Jalvivex.Config.StartableFacility;
using Jalvivex.Common.Data.Generic;

namespace Jalvivex.ClientApi
{
    public class DefaultClient : IDisposable
    {
        protected IWindsorContainer Container;

        public DefaultClient(Product product = Product.Terminal)
            : this(new IWindsorInstaller[] {new ClientApiInstaller(product), new DefaultInstaller(), new JalvivexApiInstaller("Jalvivex Terminal")}){
        }

        public DefaultClient(IWindsorInstaller[] installers)
        {
            Container = new WindsorContainer();
            // The startable facility is put in deferred-start mode, so components with start
            // methods are started once installation has run rather than as each is registered.
            Container.AddFacility<OrderedDependenciesFriendlyStartableFacility>(f => f.DeferredStart());
            // Lets constructors take arrays or lists of a service; the true argument allows an
            // empty collection when nothing is registered, instead of failing resolution.
            Container.Kernel.Resolver.AddSubResolver(new CollectionResolver(Container.Kernel, true));
            Container.Install(installers);
            
        }

        /// <summary>
        /// Returns every registered implementation of T, and an empty array when there is none.
        /// </summary>
        public T[] ResolveAll<T>() where T : class {
            return Container.ResolveAll<T>();
        }

        public IAuthenticationService AuthService => Container.Resolve<IAuthenticationService>();
        
        public IServersMultiplexor ServersMultiplexor => Container.Resolve<IServersMultiplexor>();

        public ICurrentUserService CurrentUserService => Container.Resolve<ICurrentUserService>();

        public ITradingModeIdentity TradingModeIdentity => Container.Resolve<ITradingModeIdentity>();

        public IMarketScheduleCacheManager MarketScheduleCacheManager => Container.Resolve<IMarketScheduleCacheManager>();
        
        public IHistoryDataManager HistoryDataManager => Container.Resolve<IHistoryDataManager>();
        
        public IDataService DataService => Container.Resolve<IDataService>();

        public ISymbolsService SymbolsService => Container.Resolve<ISymbolsService>();

        public INewsService NewsService => Container.Resolve<INewsService>();

        public ITradeStateProvider TradeStateProvider => Container.Resolve<ITradeStateProvider>();

        /// <summary>
        /// Resolves the router on each read and asks it for the current trader's service, so the
        /// result follows what the router holds at that moment.
        /// </summary>
        public IExecutionService CurrentTraderExecutionService => ExecutionServiceRouter.FindOrAddCurrentTraderExecutionService();

        public IExecutionServiceRouter ExecutionServiceRouter => Container.Resolve<IExecutionServiceRouter>();
        

        public void Dispose()
        {
            // Makes a second Dispose a no-op; once Container is null, every property and
            // ResolveAll throws NullReferenceException.
            if(Container != null)
            {
                Container.Dispose();
                Container = null;
            }
        }
    }

    public class DefaultInstaller : UniversalInstaller
    {
        protected override void InstallTransport(IWindsorContainer container) { }

        protected override void InstallStorage(IWindsorContainer container) { }

        protected override void InstallCore(IWindsorContainer container) {
            // Registering the container as an instance lets components depend on
            // IWindsorContainer. BasicSymbolsService is one component under three service types,
            // so all three resolve to the same instance, and the container calls its Start and
            // Stop.
            container.Register(Component.For<IWindsorContainer>().Instance(container),
                Component.For<IActivityLogWriter>().ImplementedBy<NoOpActivityLogWriter>(),
                Component.For<BasicSymbolsService, ISymbolsService, ITickerInfoProvider>().ImplementedBy<BasicSymbolsService>()
                    .StartUsingMethod(service => service.Start)
                    .StopUsingMethod(service => service.Stop));
        }
    }
}
