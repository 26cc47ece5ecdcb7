/*
 * Wires the client API into a Castle Windsor container by overriding the UniversalInstaller steps
 * for core services, transport and storage. InstallCore registers authentication and routing,
 * market data caches, history providers, order validation, risk, users, news, filters and chat. It
 * then adds indicator types found at runtime and the current-user service. InstallTransport
 * registers the protobuf serializers and, for each of the server manager, filter server and
 * metrics server, a named socket channel paired with a named ServerProxy that registers its
 * message types on creation, then the data server multiplexor. The product given to the
 * constructor is the only state kept and shapes how authentication and the execution router are
 * built.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.History;
using Jalvivex.Common.Data.Subscription.Delayed;
using Jalvivex.Common.Service;
using Jalvivex.Common.Service.HeartBeat;
using Jalvivex.Common.Service.Orders;
using Jalvivex.Common.Threading.Timeouts;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Common.Transport.Tcp.Messages.Shtirlitz;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Transport.Tcp.Modern2;
using Jalvivex.Config;
using Jalvivex.Config.Storage;
using Jalvivex.Config.Storage.Dumb;
using Jalvivex.Config.StartableFacility;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Auth.JabberClient;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.MarketSchedule;
using Jalvivex.ClientApi.Data.MarketSchedule.Cache;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.ClientApi.Data.YesterdayClose;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.CashBalances;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientApi.Time;
using Jalvivex.ClientApi.Timer;
using Jalvivex.ClientApi.Users;
using Jalvivex.Risks;
using Jalvivex.Risks.MarketState;
using Jalvivex.Risks.RiskManagement;
using Jalvivex.Risks.RiskManagement.Common;
using Jalvivex.Risks.RiskManagement.Limits;
using Jalvivex.Risks.RiskManagement.UsSpecific;
using Jalvivex.Risks.TraderState;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using NLog;

namespace Jalvivex.ClientApi {
	/// <summary>
	/// Components registered here without a lifestyle call get Windsor's default singleton
	/// lifestyle, so one instance serves every resolution; those marked LifestyleTransient are
	/// built anew on each resolution.
	/// </summary>
	public class ClientApiInstaller : UniversalInstaller {
		/// <summary>
		/// Read when the container builds components: it is copied onto the
		/// BusAuthenticationService and decides whether the execution router accepts an empty
		/// destination.
		/// </summary>
		private readonly Product product;

		public ClientApiInstaller(Product product) {
			this.product = product;
		}

		/// <summary>
		/// Registers on the given proxy each message type this client sends to a data server;
		/// heartbeat, subscription and token login requests are shared with the execution list
		/// below.
		/// </summary>
		public static void RegisterOutgoingProtoBufMessagesToDataServer(BaseServerProxy proxy) {
			proxy.Register<HeartBeatMessage>();
			proxy.Register<DataSubscriptionRequest>();
			proxy.Register<BatchDataSubscriptionRequest>();
			proxy.Register<PrintsHistoryRequest>();
			proxy.Register<HistoryChartRequest>();
			proxy.Register<MarketScheduleRequest>();
			proxy.Register<TwitterSubscriptionRequest>();
			proxy.Register<MarketLevel1SnapshotRequest>();
			proxy.Register<ForceUpdateQuoteSnapShot>();
			proxy.Register<AllSymbolsRequest>();
			proxy.Register<TokenLoginMessage>();
		}

		/// <summary>
		/// Same pattern for execution servers, adding new, replaced and cancelled orders, manual
		/// trades and cancels, borrow list, trade preparation and trading parameter requests.
		/// </summary>
		public static void RegisterOutgoingProtoBufMessagesToExecutionServer(BaseServerProxy proxy) {
			proxy.Register<HeartBeatMessage>();
			proxy.Register<DataSubscriptionRequest>();
			proxy.Register<BatchDataSubscriptionRequest>();
			proxy.Register<Order>();
			proxy.Register<ReplaceOrder>();
			proxy.Register<CancelOrder>();
			proxy.Register<ManualTradeRequest>();
			proxy.Register<ManualCancelOrder>();
			proxy.Register<TokenLoginMessage>();
			proxy.Register<EasyToBorrowListRequest>();
			proxy.Register<PrepareToTradeRequest>();
			proxy.Register<UnprepareToTradeRequest>();
			proxy.Register<BatchPrepareToTradeRequest>();
			proxy.Register<TradingParametersDatabaseRequest>();
		}

		/// <summary>
		/// Each component is reachable through every type listed in its For clause, so
		/// ITradingModeIdentity and TradingModeStorage resolve to one shared instance. OnCreate
		/// stamps the installer's product onto the authentication service right after Windsor
		/// constructs it, before any caller receives it. Start lets the startable facility create
		/// and start the multiplexer once its dependencies can be satisfied.
		/// </summary>
		protected void InstallBusAuthenticationService(IWindsorContainer container) {
			container.Register(
				Component.For<IBus>().ImplementedBy<SimpleBus>(),
				Component.For<TradingModeStorage, ITradingModeIdentity>().
					ImplementedBy<TradingModeStorage>(),
				Component.For<BusAuthenticationService, IAuthenticationService>().
					ImplementedBy<BusAuthenticationService>().
					OnCreate(service => service.Product = product),
				Component.For<IExecutionServerAvailabilityProvider, IServersMultiplexor, ServersMultiplexer>().
					ImplementedBy<ServersMultiplexer>().Start());
		}

		/// <summary>
		/// Called at the end of InstallCore; Start lets the startable facility bring the service up
		/// once everything it needs is registered.
		/// </summary>
		protected void InstallCurrentUserService(IWindsorContainer container) {
			container.Register(
				Component.For<ICurrentUserService>().ImplementedBy<CurrentUserService>().Start());
		}

		/// <summary>
		/// For a service with several registrations, such as IOrderValidator, Windsor treats the
		/// first registration as the default when a single instance is requested.
		/// </summary>
		protected override void InstallCore(IWindsorContainer container) {
			InstallBusAuthenticationService(container);

			// StartUsingMethod and StopUsingMethod name the lifecycle calls the startable facility
			// makes, e.g. FilterService subscribes on start and unsubscribes on stop.
			// allowEmptyDestination is true only when the product is Product.AnyType; any other
			// product makes it false. Eleven IOrderValidator implementations share one service,
			// with BlockedUserValidator first. History providers such as OhlcvDataProvider
			// register as their own concrete types.
			container.Register(
				Component.For<IResponseService>().ImplementedBy<ResponseService>(),
				Component.For<ClientApiTimeService, ITimeService>().ImplementedBy<ClientApiTimeService>()
					.StartUsingMethod(service => service.Start()).StopUsingMethod(service => service.Stop()),
				Component.For<TimerService, ITimerService>().ImplementedBy<TimerService>(),
				Component.For<ITimeoutProvider>().ImplementedBy<TimeoutProvider>(),
				Component.For<ILevel1Provider, ILevel1PushProvider, BasicLevel1Cache>()
					.ImplementedBy<BasicLevel1Cache>(),
				Component.For<Level2Cache, ILevel2Provider>().ImplementedBy<Level2Cache>(),
				Component.For<BasicDataService, IDataService>().ImplementedBy<BasicDataService>(),
				Component.For<ExecutionWarmUpService>().ImplementedBy<ExecutionWarmUpService>(),
				Component.For<IYesterdayClosePriceService>().ImplementedBy<YesterdayClosePriceService>().
					LifestyleTransient(),

				Component.For<IMarketScheduleProvider>().
					ImplementedBy<MarketScheduleProvider>().StartUsingMethod(p => p.Start()).StopUsingMethod(p => p.Stop()),
				Component.For<IMarketScheduleCacheManager>().
					ImplementedBy<MarketScheduleCacheManager>(),

				Component.For<IMetricsSender>().ImplementedBy<MetricsSender>(),
				Component.For<SendOrderMetricsSender>().ImplementedBy<SendOrderMetricsSender>().Start(),
				Component.For<DataLatencyMetricSender>().ImplementedBy<DataLatencyMetricSender>().Start(),
				Component.For<DataMessagesCountMetricSender>().ImplementedBy<DataMessagesCountMetricSender>().Start(),
				Component.For<AlertsCountMetricSender>().ImplementedBy<AlertsCountMetricSender>().Start(),

				Component.For<IDelayedUnsubscriptionManager>().ImplementedBy<DelayedUnsubscriptionManager>().Start(),

				Component.For<IHistoryDataManager>().ImplementedBy<WindsorHistoryDataManager>(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Ohlcv.OhlcvDataProvider>().LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.MktStateFilteringOhlcv.MktStateFilteringOhlcvDataProvider>().
					LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Ohlc.IOhlcDataProvider>().ImplementedBy<Jalvivex.ClientApi.Data.NewHistory.Ohlc.OhlcDataProvider>().LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Volumes.VolumeDataProvider>().LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv.OpenPriceDataProvider>().
					LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv.HighPriceDataProvider>().
					LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv.LowPriceDataProvider>().
					LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv.ClosePriceDataProvider>().
					LifestyleTransient(),
				Component.For<Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform.Ohlcv.VolumePriceDataProvider>().
					LifestyleTransient(),

				Component.For<IDefaultDestinationProvider>().ImplementedBy<DefaultDestinationProvider>(),
				Component.For<IOrdersSender>().ImplementedBy<ExeServerSender>(),
				Component.For<ICoveringRegistry>().ImplementedBy<CoveringRegistry>().LifestyleTransient(),
				Component.For<IRequestResponseSenderService>().ImplementedBy<RequestResponseSenderService>(),
				Component.For<InitialExecutionMessageQueueService>().ImplementedBy<InitialExecutionMessageQueueService>()
					.StartUsingMethod(s => s.Start()).StopUsingMethod(s => s.Stop()),
				Component.For<IExecutionCommandService, IExecutionServiceRouter, ExecutionServiceRouter>().ImplementedBy<ExecutionServiceRouter>()
					.DependsOn(Property.ForKey("allowEmptyDestination").Eq(product == Product.AnyType)).Start(),

				Component.For<IGenericTraderStateFactory<IClientTraderState>,
					SegmentTraderStateFactoryBase<IClientTraderState>>().
					ImplementedBy<ClientSegmentTraderStateFactory>(),

				Component.For<IEasyToBorrowListManager>().
					ImplementedBy<DummyEasyToBorrowListManager>(),
				Component.For<ILowAverageDayVolumeListManager>().
					ImplementedBy<DummyLowAverageDayVolumeListManager>(),
				Component.For<IMarketStateRegistry, IAutoflatIndicatorsRegistry>().
					ImplementedBy<MarketStateRegistry>(),
				Component.For<IMarketStateRegistrySettingsStorage>().
					ImplementedBy<TrivialMarketStateRegistrySettingsStorage>(),

				Component.For<MultipleUsersProvider, IUsersProvider>().ImplementedBy<MultipleUsersProvider>().Start(),
				Component.For<DataParametersProvider, IParametersProvider<ImmutableDataParameters>>().
					ImplementedBy<DataParametersProvider>().Start(),

				Component.For<IGenericTraderStateProvider<IClientTraderState>, ISegmentTraderStateSubscriptionManager, IGenericTraderStateRegistry<IClientTraderState>>()
					.ImplementedBy<SegmentTraderStateProvider>().Start(),

				Component.For<ISegmentInfoProvider>().ImplementedBy<SegmentInfoProvider>(),
				Component.For<Jalvivex.ClientApi.Exec.State.ITradeStateProvider>().
					ImplementedBy<TradeStateProvider>(),
				Component.For<StsDataSubscriber>().ImplementedBy<StsDataSubscriber>().Start(),
				Component.For<IResetExecutionService>().ImplementedBy<ResetExecutionService>().Start(),

				Component.For<UserService, IUserService>().ImplementedBy<UserService>()
					.StartUsingMethod(us => us.Start()).StopUsingMethod(us => us.Stop()),
				Component.For<IUserManagerService>().ImplementedBy<UserManagerService>(),

				Component.For<IToutService>().ImplementedBy<ToutService>(),
				Component.For<IManualTradeService>().ImplementedBy<ManualTradeService>(),
				Component.For<IEasyToBorrowService>().ImplementedBy<EasyToBorrowService>(),

				Component.For<IOrderValidator>().ImplementedBy<BlockedUserValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<GeneralOrderValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<ClosingOrdersValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<BuyingPowerValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<SubordinateBuyingPowerValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<MarketOnCloseValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<MaxOpenPositionsValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<PositionShareLimitValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<StopLossValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<FullLotValidator>(),
				Component.For<IOrderValidator>().ImplementedBy<UptickRuleValidator>(),

				Component.For<IRiskManagement>().ImplementedBy<RiskManagement>(),

				Component.For<ICashBalancesProvider>().ImplementedBy<CashBalancesProvider>().Start(),
				Component.For<NewsService, INewsService>().ImplementedBy<NewsService>().
					StartUsingMethod(service => service.Start()).StopUsingMethod(service => service.Stop()),
				Component.For<FilterService, IFilterService>().ImplementedBy<FilterService>().
					StartUsingMethod(service => service.Subscribe()).StopUsingMethod(service => service.Unsubscribe()),
				Component.For<IJabberChannel, JabberClient>().ImplementedBy<JabberClient>(),
				Component.For<IMessageSendingService>().ImplementedBy<JabberProxy>().Start(),
				Component.For<IJabberMessagesProvider, JabberMessagesCache>().ImplementedBy<JabberMessagesCache>().Start(),
				Component.For<IJabberStorage>().ImplementedBy<DummyJabberStorage>(),
				Component.For<IChatConversationsProvider, JabberConversationsProvider>().
					ImplementedBy<JabberConversationsProvider>(),
				Component.For<IExecutionServerNameProvider>().ImplementedBy<ExecutionServerNameProvider>(),
				Component.For<IDestinationsProvider>().ImplementedBy<DestinationsProvider>().Start());

			// Closes any open generic indicator over DateTime before registering it; see
			// InstallIndicators.
			InstallIndicators(container);
			InstallCurrentUserService(container);
		}

		/// <summary>
		/// Registers serialization and connections, then hands off to the virtual
		/// InstallDataServerMultiplexor so a subclass can replace the data server side.
		/// </summary>
		protected override void InstallTransport(IWindsorContainer container) {
			// Both protobuf serializers are named so proxies and multiplexors can select them with
			// Dependency.OnComponent. Each server gets an INamedStandaloneChannel with a fixed
			// name and a ServerProxy bound to that channel by component name, e.g.
			// serverManagerProxy takes serverManagerConnector. StartUsingMethod("GetType") gives
			// the startable facility a harmless method to call, so each proxy is created eagerly
			// and its OnCreate list runs at startup rather than on first use.
			container.Register(
				Component.For<IMessageTypeConvertor<MessageType>>().
					ImplementedBy<Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf.DefaultConvertor>(),
				Component.For<IProtoBufSerializer, IProtoBufLittleEndianSerializer>().Named("protoBufLittleEndianSerializer").
					ImplementedBy<ProtoBufLittleEndianSerializer<MessageType>>().
					DependsOn(Property.ForKey("scanAll").Eq(true)),
				Component.For<IProtoBufBigEndianSerializer>().Named("protoBufBigEndianSerializer").
					ImplementedBy<ProtoBufBigEndianSerializer<MessageType>>().
					DependsOn(Property.ForKey("scanAll").Eq(true)),
				Component.For<INamedStandaloneChannel>().ImplementedBy<NamedStandaloneSocketChannelWithSettings>().
					Named("serverManagerConnector").
					DependsOn(Property.ForKey("name").Eq("ServerManager")),
				Component.For<ServerProxy>().Named("serverManagerProxy").
					DependsOn(
						Dependency.OnComponent(typeof (INamedStandaloneChannel), "serverManagerConnector"),
						Dependency.OnComponent(typeof (IProtoBufLittleEndianSerializer), "protoBufLittleEndianSerializer"),
						Dependency.OnComponent(typeof (IProtoBufBigEndianSerializer), "protoBufBigEndianSerializer")).
					StartUsingMethod("GetType").
					OnCreate(proxy => {
					// Runs right after Windsor builds the proxy; the server manager carries the
					// widest set, covering user info, parameter records and their database
					// requests, login, heartbeat and server time.
					proxy.Register<ImmutableUserInfo>();
					proxy.Register<ImmutableDataParameters>();
					proxy.Register<ImmutableTradingParameters>();
					proxy.Register<ImmutableManagerParameters>();
					proxy.Register<NativeAccountIdParameters>();
					proxy.Register<UserLoginMessage>();
					proxy.Register<AuthServerAddressRequest>();
					proxy.Register<UserInfoRequest>();
					proxy.Register<UsersDatabaseRequest>();
					proxy.Register<TradingParametersDatabaseRequest>();
					proxy.Register<DataParametersDatabaseRequest>();
					proxy.Register<NativeAccountIdParametersDatabaseRequest>();
					proxy.Register<HeartBeatMessage>();
					proxy.Register<ServerTimeMessage>();
					proxy.Register<ShtirlitzReportResponse>();
					proxy.Register<UpdateTradingParamsRequest>();
					// Marks the end of the initial list; new types for this server belong before
					// it.
					proxy.FinishedInitialMessageRegistration();
				}),
				Component.For<ExecutionServerMultiplexor, IMultiplexorChannelsManager, IChannelToExecutionServerNameConverter>().ImplementedBy<ExecutionServerMultiplexor>().
					Named("executionServerMultiplexor").
					DependsOn(Dependency.OnComponent(typeof (IProtoBufLittleEndianSerializer), "protoBufLittleEndianSerializer"))
				.StartUsingMethod(d => d.Start()).StopUsingMethod(d => d.Stop()),
				Component.For<INamedStandaloneChannel>().ImplementedBy<NamedStandaloneSocketChannelWithSettings>().
					Named("filterServerConnector").
					DependsOn(Property.ForKey("name").Eq("FilterServer")),
				Component.For<ServerProxy>().Named("filterServerProxy").
					DependsOn(
						Dependency.OnComponent(typeof (INamedStandaloneChannel), "filterServerConnector"),
						Dependency.OnComponent(typeof (IProtoBufLittleEndianSerializer), "protoBufLittleEndianSerializer"),
						Dependency.OnComponent(typeof (IProtoBufBigEndianSerializer), "protoBufBigEndianSerializer")).
					StartUsingMethod("GetType").
					OnCreate(proxy => {
					// The filter server only needs user and token login, heartbeat, and filter
					// subscribe and unsubscribe requests.
					proxy.Register<UserLoginMessage>();
					proxy.Register<HeartBeatMessage>();
					proxy.Register<FilterSubscriptionRequest>();
                    proxy.Register<FilterUnsubscriptionRequest>();
                    proxy.Register<TokenLoginMessage>();
					proxy.FinishedInitialMessageRegistration();
				}),
				Component.For<INamedStandaloneChannel>().ImplementedBy<NamedStandaloneSocketChannelWithSettings>().
					Named("metricsServerConnector").
					DependsOn(Property.ForKey("name").Eq("MetricsServer")),
				Component.For<ServerProxy>().Named("metricsServerProxy").
					DependsOn(
						Dependency.OnComponent(typeof (INamedStandaloneChannel), "metricsServerConnector"),
						Dependency.OnComponent(typeof (IProtoBufLittleEndianSerializer), "protoBufLittleEndianSerializer"),
						Dependency.OnComponent(typeof (IProtoBufBigEndianSerializer), "protoBufBigEndianSerializer")).
					StartUsingMethod("GetType").
					OnCreate(proxy => {
					// The metrics server list is the shortest: metrics payloads, heartbeat and
					// token login.
					proxy.Register<MetricsMessage>();
					proxy.Register<HeartBeatMessage>();
                    proxy.Register<TokenLoginMessage>();
					proxy.FinishedInitialMessageRegistration();
				}),
				Component.For<HeartBeatService, IHeartBeatService>().ImplementedBy<HeartBeatService>()
					.DependsOn(Dependency.OnValue<IHeartBeatConfig>(new HeartBeatConfig()))
					.StartUsingMethod(x => x.Start()));
			// Virtual and called last, so a derived installer can swap the data server multiplexor
			// while reusing the serializers registered above.
			InstallDataServerMultiplexor(container);
		}

		/// <summary>
		/// Gets both named serializers, unlike the execution multiplexor, which receives only the
		/// little-endian one. It also exposes IMultiplexorChannelsManager;
		/// ExecutionServerMultiplexor registered that service earlier, so a single unnamed
		/// resolution yields the execution one and the names tell them apart.
		/// </summary>
		protected virtual void InstallDataServerMultiplexor(IWindsorContainer container) {
			container.Register(
				Component.For<DataServerMultiplexor, IMultiplexorChannelsManager>().ImplementedBy<DataServerMultiplexor>().
					Named("dataServerMultiplexor").
					DependsOn(
						Dependency.OnComponent(typeof (IProtoBufLittleEndianSerializer), "protoBufLittleEndianSerializer"),
						Dependency.OnComponent(typeof (IProtoBufBigEndianSerializer), "protoBufBigEndianSerializer")).
					StartUsingMethod(d => d.Start()).StopUsingMethod(d => d.Stop()));
		}

		/// <summary>
		/// Left empty: this installer adds nothing in the storage step.
		/// </summary>
		protected override void InstallStorage(IWindsorContainer container) {
		}

		/// <summary>
		/// Registers each type in IndicatorRegistry.IndicatorTypes as transient, plus its
		/// transformer providers when its metadata allows transformation. An open generic
		/// definition with exactly one type parameter is closed over DateTime; one with more
		/// parameters throws InvalidOperationException and stops installation.
		/// </summary>
		private void InstallIndicators(IWindsorContainer container) {
			foreach (var type in IndicatorRegistry.IndicatorTypes) {
				// Copied so the closed type can be registered while type keeps the original
				// definition for the metadata lookup below.
				var indicator = type;
				if (indicator.IsGenericTypeDefinition) {
					if (indicator.GetGenericArguments().Length != 1)
					{
						throw new InvalidOperationException("Only indicators with one generic parameter are supported, the type " + indicator + " has more.");
					}
					// Example: an indicator declared as Foo<T> is registered as Foo<DateTime>; a
					// non-generic or already closed type skips this branch unchanged.
					indicator = indicator.MakeGenericType(typeof(DateTime));
				}
				// Windsor names a component after its type by default and rejects a second
				// component with the same name, so each closed type may reach this call only once.
				container.Register(Component.For(indicator).LifestyleTransient());

				// Looked up with the original type, so an open definition is passed as is, not its
				// DateTime-closed form.
				var metadata = IndicatorMetadata.GetMetadata(type);
				// Without transformable metadata only the indicator's own type is registered.
				if (!metadata.CanBeTransformed) {
					continue;
				}
				// Transformers are requested for typeof(object); each ProviderType follows the
				// same closing rule, e.g. Bar<T> becomes Bar<DateTime> and Baz<T1,T2> throws.
				foreach (var result in metadata.GetTransformers(typeof (object))) {
					var transformer = result.ProviderType;
					if (transformer.IsGenericTypeDefinition) {
						if (transformer.GetGenericArguments().Length != 1)
						{
							throw new InvalidOperationException("Only indicators with one generic parameter are supported, the type " + transformer + " has more.");
						}
						transformer = transformer.MakeGenericType(typeof(DateTime));
					}
					// The same single-registration rule applies if two indicators share a
					// transformer type.
					container.Register(Component.For(transformer).LifestyleTransient());
				}
			}
		}
	}
}
