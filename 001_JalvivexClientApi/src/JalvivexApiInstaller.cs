/*
 * Registers the client API's services in a Castle Windsor container. InstallCore registers the
 * core components and then calls the virtual InstallHttpClient, so a subclass can replace just the
 * HTTP registrations. The transport and storage steps are overridden to register nothing. The
 * terminal name given to the constructor is passed to HttpClientEx as its user agent header.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.RiskStatuses;
using Jalvivex.ClientApi.Grpc;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils.HttpUtils;
using Jalvivex.Config;
using Jalvivex.Config.StartableFacility;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Jalvivex.ClientApi
{
    public class JalvivexApiInstaller : UniversalInstaller
    {
        private string _terminalNameAndVersion;
        /// <summary>
        /// Defaults to Jalvivex Terminal when no name is supplied; InstallHttpClient is the only
        /// reader of the value.
        /// </summary>
        public JalvivexApiInstaller(string terminalNameAndVersion = "Jalvivex Terminal") => _terminalNameAndVersion = terminalNameAndVersion;

        protected override void InstallCore(IWindsorContainer container)
        {
            container.Register(
                Component.For<MarketTimeService>(),
                Component.For<IExecuteWhenReadyService>().ImplementedBy<ExecuteWhenReadyService>().Start<IExecuteWhenReadyService>(),
                Component.For<IMessageHandler<ImmutableTradingParameters>, IParametersProvider<ImmutableTradingParameters>, AlteRorParametersProvider>()
                    .Forward<IParametersProvider<ImmutableTradingParameters>>().ImplementedBy<AlteRorParametersProvider>(),
                Component.For<IServerRelatedUsersProvider, IExecutionServerNamesProvider, JalvivexExecutionServerNameProvider>().ImplementedBy<JalvivexExecutionServerNameProvider>(),
                Component.For<IJsonSerializer>().ImplementedBy<CondensedJsonSerializer>(),
                Component.For<ICurrentUserParametersProvider<ImmutableTradingParameters>>().ImplementedBy<CurrentUserParametersProvider<ImmutableTradingParameters>>(),
                Component.For<NativeAccountIdParametersProvider, IParametersProvider<NativeAccountIdParameters>, INativeAccountIdProvider>().ImplementedBy<NativeAccountIdParametersProvider>().Start(),
                Component.For<IRiskStatusProvider>().ImplementedBy<RiskStatusProvider>().LifestyleTransient()
            );
            InstallHttpClient(container);
        }

        protected virtual void InstallHttpClient(IWindsorContainer container)
        {
            container.Register(
                Component.For<IHttpClientEx>().ImplementedBy<HttpClientEx>()
                    .DependsOn(Property.ForKey("userAgentHeader").Eq(_terminalNameAndVersion)),
                Component.For<ISsoServiceClientProvider>().ImplementedBy<SsoServiceClientProvider>()
            );
        }

        protected override void InstallTransport(IWindsorContainer container)
        {
        }
        
        protected override void InstallStorage(IWindsorContainer container)
        {
        }        
    }
}
