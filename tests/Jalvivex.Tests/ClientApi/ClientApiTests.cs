using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Castle.MicroKernel;
using Castle.Windsor;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Grpc;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Time;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.RiskManagement;
using Jalvivex.Risks.TraderState;
using Xunit;

namespace Jalvivex.Tests.ClientApi
{
	public class ClientApiTests
	{
		private const string Sm = "ServerManager";
		/// <summary>
		/// Headers passed wherever a message must look as if the server manager sent it, both for
		/// the fake server's replies and for messages fed straight to handlers.
		/// </summary>
		private static readonly Dictionary<string, string[]> FromSm = new Dictionary<string, string[]> { { "from", new[] { Sm } } };

		/// <summary>
		/// Exposes the client's container so a test can inspect its registrations and resolve
		/// components by name.
		/// </summary>
		private class Client : DefaultClient
		{
			public IWindsorContainer Windsor => Container;
		}

		/// <summary>
		/// Answers every lookup, whatever the login or segment, with the single Parameters value;
		/// ParametersChanged is never raised.
		/// </summary>
		private class CurrentUserParameters : ICurrentUserParametersProvider<ImmutableTradingParameters>, IParametersProvider<ImmutableTradingParameters>
		{
			public ImmutableTradingParameters Parameters;
			public event EventHandler<ParametersChangedEventArgs<ImmutableTradingParameters>> ParametersChanged;
			public List<ImmutableTradingParameters> GetAllParameters() => new List<ImmutableTradingParameters> { Parameters };
			public ImmutableTradingParameters FindParameters(Guid segmentId) => Parameters;
			public List<ImmutableTradingParameters> GetAllParameters(string login) => GetAllParameters();
			public ImmutableTradingParameters FindParameters(string login, Guid segmentId) => Parameters;
		}

		// A trader state that runs Announcing when its key is first read, as the registry does while it announces the state.
		public class AnnouncedSts : DispatchProxy
		{
			public SegmentMarketAndLogin Key;
			public Action Announcing;

			protected override object Invoke(MethodInfo method, object[] args)
			{
				// Exchange clears the action as it takes it, so only the first read of the key
				// runs it, even when several threads read at once.
				if (method.Name == "get_SegmentMarketAndLogin") Interlocked.Exchange(ref Announcing, null)?.Invoke();
				// TraderName yields the key's login; every other member returns the key itself.
				return method.Name == "get_TraderName" ? Key.Login : (object)Key;
			}
		}

		private class AnnouncedStsFactory : IGenericTraderStateFactory<IClientTraderState>
		{
			public Action Announcing;

			/// <summary>
			/// The factory's current Announcing is copied into each state at creation, so a test
			/// must set it before FindOrCreate makes the state.
			/// </summary>
			public IClientTraderState CreateInstance(SegmentMarketAndLogin key, ITradingParameters parameters)
			{
				var sts = DispatchProxy.Create<IClientTraderState, AnnouncedSts>();
				((AnnouncedSts)(object)sts).Key = key;
				((AnnouncedSts)(object)sts).Announcing = Announcing;
				return sts;
			}
		}

		private class Metrics : List<(string Name, double Value)>, IMetricsSender
		{
			/// <summary>
			/// Records each metric in sending order so a test can count and inspect them.
			/// </summary>
			public void SendMetric(string metricName, double metricValue) => Add((metricName, metricValue));
		}

		[Fact]
		public void DefaultClientResolvesEveryComponent()
		{
			using var client = new Client();
			var handlers = client.Windsor.Kernel.GetAssignableHandlers(typeof(object));
			// Only the data providers wait, for the settings they are made with.
			foreach (var waiting in handlers.Where(h => h.CurrentState != HandlerState.Valid))
			{
				// Dependencies whose type name ends in Settings are skipped; each remaining one
				// must have a registered component, and a failure names the waiting component.
				var needs = waiting.ComponentModel.Constructors.SelectMany(c => c.Dependencies).Where(d => !d.TargetItemType.Name.EndsWith("Settings"));
				Assert.All(needs, d => Assert.True(client.Windsor.Kernel.HasComponent(d.TargetItemType), waiting.ComponentModel.Name + " needs " + d.TargetItemType));
			}
			// Open generic implementations are skipped because they cannot be resolved without
			// type arguments; each other valid component must resolve by its name and first
			// service.
			foreach (var handler in handlers.Where(h => h.CurrentState == HandlerState.Valid && !h.ComponentModel.Implementation.IsGenericTypeDefinition))
			{
				Assert.NotNull(client.Windsor.Resolve(handler.ComponentModel.Name, handler.ComponentModel.Services.First()));
			}
		}

		[Fact]
		public void SignedInUserPassesTheTokenOnAndIsKickedByAReject()
		{
			var bus = new SimpleBus();
			var logins = new List<UserLoginMessage>();
			// The fake server manager replies at once to each request addressed to it, headed as
			// from it.
			bus.Subscribe<ConnectChannelMessage>((m, h) => bus.Send(new ConnectedMessage { Name = Sm }, FromSm), h => h.IsTo(Sm));
			bus.Subscribe<DisconnectChannelMessage>((m, h) => bus.Send(new DisconnectedMessage { ChannelName = Sm }, FromSm), h => h.IsTo(Sm));
			bus.Subscribe<AuthServerAddressRequest>((m, h) => bus.Send(new AuthServerAddressResponse("sso", 443, true, "realm", "terminal", m.RequestId), FromSm), h => h.IsTo(Sm));
			// Every login is recorded and permitted, so the test can check the token the service
			// sent on.
			bus.Subscribe<UserLoginMessage>((m, h) => { logins.Add(m); bus.Send(new ConnectionPermit(), FromSm); }, h => h.IsTo(Sm));
			var service = new BusAuthenticationService(bus, new SsoServiceClientProvider(), new TradingModeStorage()) { Product = Product.Terminal };
			var kicks = new List<ConnectionFailure>();
			service.ServerManagerConnectionManager.CurrentUserKicked += (s, e) => kicks.Add(e.ConnectionFailure);

			Assert.Equal(AuthenticationResult.Success, service.Authorize("trader", "secret", TradingMode.Simulation));
			Assert.False(string.IsNullOrEmpty(Assert.Single(logins).JwtToken));

			// An unsolicited reject after a successful login must raise CurrentUserKicked with its
			// failure and leave the connection status Rejected.
			bus.Send(new ConnectionReject(ConnectionFailure.AlreadyLoggedIn), FromSm);
			Assert.Equal(new[] { ConnectionFailure.AlreadyLoggedIn }, kicks);
			Assert.Equal(ServerConnectionStatus.Rejected, service.ServerManagerConnectionManager.Status);
		}

		[Fact]
		public void RiskManagementRefusesAnOrderThatAValidatorForbids()
		{
			using var client = new DefaultClient();
			var segment = TradingMarkets.RealUSMARKET.ToGuid();
			var blocked = new ImmutableTradingParameters("t1", "1", "es", segment, 1000, 500, 100, 300, 200, 3, 1.5, RiskManagementStyle.Intraday, 0, true, 0);
			// The parameters arrive as a server-manager message, as in the client; the loop then
			// polls for up to 20 seconds until the registry yields a state for the trader.
			client.ResolveAll<IMessageHandler<ImmutableTradingParameters>>().Single().Handle(blocked, FromSm);
			var registry = client.ResolveAll<IGenericTraderStateRegistry<IClientTraderState>>().Single();
			Assert.True(SpinWait.SpinUntil(() => registry.FindOrCreate(new SegmentMarketAndLogin(segment, MajorMarkets.USMARKET, "t1")) != null, 20000));
			var risk = new RiskManagement(client.ResolveAll<ILevel1Provider>().Single(), registry, new CurrentUserParameters { Parameters = blocked },
				client.ResolveAll<IEasyToBorrowService>().Single(), client.ResolveAll<IOrderValidator>(), client.ResolveAll<IPreProcessor>());

			var order = new Order { Id = "o1", TraderId = "t1", Symbol = "AAA~US", SegmentId = segment, Side = Side.Buy, Qty = 100, OrderType = OrderType.Market };
			// The order goes through the validators and pre-processors the client registers, with
			// the blocked parameters as the trader's; a validator must refuse it with this reason.
			Assert.Equal(RejectReasons.OrderNotAllowedForTrader, risk.Validate(order).Reason);
		}

		[Fact]
		public void TraderStateSubscribedToWhileItIsAnnouncedReachesTheSubscriberOnce()
		{
			var segment = TradingMarkets.RealUSMARKET.ToGuid();
			var parameters = new CurrentUserParameters { Parameters = new ImmutableTradingParameters("t1", "1", "es", segment, 1000, 500, 100, 300, 200, 3, 1.5, RiskManagementStyle.Intraday, 0, true, 0) };
			var factory = new AnnouncedStsFactory();
			var registry = new SegmentTraderStateProvider(factory, new SegmentInfoProvider(), parameters);
			var seen = 0;
			var subscriber = new Thread(() => registry.SubscribeOnSts(sts => Interlocked.Increment(ref seen), "t1"));
			// Another thread subscribes for the trader just as the new state is announced.
			factory.Announcing = () => { subscriber.Start(); subscriber.Join(1000); };

			// FindOrCreate announces the new state, and during that the subscriber thread runs,
			// waited for up to one second; seen must be 1, so the subscriber gets the state from
			// the announcement or from its subscription but never both and never neither.
			Assert.NotNull(registry.FindOrCreate(new SegmentMarketAndLogin(segment, MajorMarkets.USMARKET, "t1")));
			Assert.True(subscriber.Join(20000));
			Assert.Equal(1, seen);
		}

		[Fact]
		public void ManagerRequestGetsTheServerAnswerToIt()
		{
			var bus = new SimpleBus();
			bus.Subscribe<UpdateTradingParamsRequest>((m, h) => bus.Send(new StandardResponseMessage { RequestId = m.RequestId, ResultType = RequestResultType.Succeded }, FromSm), h => h.IsTo(Sm));
			// The fake echoes the request's RequestId, which ties its answer to the returned task;
			// null parameters are enough because the fake ignores them.
			var answer = new UserManagerService(bus, new ResponseService(bus)).RequestTradingParametersUpdate(null);
			Assert.True(answer.Wait(1000));
			Assert.Equal(RequestResultType.Succeded, answer.Result.ResultType);
		}

		[Fact]
		public void DataLatencyIsMeasuredOnTheFirstAndEveryEleventhPrint()
		{
			var metrics = new Metrics();
			var marketTime = new MarketTimeService(new SimpleTimeService());
			var sender = new DataLatencyMetricSender(new SimpleBus(), metrics, marketTime);
			// Twelve prints, each stamped two seconds before the US market's local time; only
			// prints 1 and 12 are measured, giving two metrics.
			for (var i = 0; i < 12; i++)
			{
				sender.Handle(new MarketPrint { Symbol = "AAA~US", Time = marketTime.GetLocalTime(MajorMarkets.USMARKET).AddSeconds(-2) }, FromSm);
			}
			Assert.Equal(2, metrics.Count);
			Assert.All(metrics, m => Assert.Equal("DataLatency.MarketPrint", m.Name));
			// Values are in milliseconds: at least the built-in 2000 of lag, with room up to 10000
			// for a slow run.
			Assert.All(metrics, m => Assert.InRange(m.Value, 2000, 10000));
		}
	}
}
