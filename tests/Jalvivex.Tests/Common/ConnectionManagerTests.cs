/*
 * Drives a small connection manager through its state machine by sending bus messages as if from
 * the server's channel and recording what it sends back to that channel. The fixture records every
 * connect, heartbeat and channel-parameter message addressed to srv, so the tests can assert the
 * order of outgoing traffic. The first test covers connect, login, locking of credentials while
 * logged in, and reconnect after a disconnect. The second covers a rejected login and a login
 * answer that never comes.
 */
using System.Collections.Generic;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Config.Reader.Impl.Base;
using Jalvivex.Config.Reader.Impl.Inpc;
using Stateless;
using Xunit;

namespace Jalvivex.Tests.Common
{
	public class ConnectionManagerTests
	{
		/// <summary>
		/// Credentials the manager logs in with; the property is virtual so the rollback proxy can
		/// intercept setting it.
		/// </summary>
		public class Credentials : ReaderBase
		{
			public virtual string Login { get; set; }
		}

		/// <summary>A connection manager with the usual connect / login / wait-and-reconnect flow.</summary>
		private class Manager : AbstractConnectionManager<HeartBeatMessage, Credentials>
		{
			/// <summary>
			/// The channel name srv is the name incoming messages must carry in their from header,
			/// and the name a DisconnectedMessage's ChannelName must match.
			/// </summary>
			public Manager(IBus bus, Credentials credentials) : base(bus, credentials, "srv") { }

			/// <summary>
			/// The login is a bare heartbeat, which is why the second recorded message is a
			/// HeartBeatMessage.
			/// </summary>
			protected override HeartBeatMessage CreateLoginMessage() => new HeartBeatMessage();

			protected override void ConfigureStateMachine(StateMachine<ServerConnectionStatus, AuthenticationTriggers> machine)
			{
				// Only the triggers permitted here move the machine: Start from Disconnected,
				// connection established from Connecting, an auth answer or timeout from
				// Connected, a disconnect from LoggedIn, and the end of the wait back to
				// Connecting. Rejected and NoAuthResponse permit nothing further.
				machine.Configure(ServerConnectionStatus.Disconnected).Permit(AuthenticationTriggers.Start, ServerConnectionStatus.Connecting);
				machine.Configure(ServerConnectionStatus.Connecting).OnEntry(Connect)
					.Permit(AuthenticationTriggers.HandleConnectionEstablished, ServerConnectionStatus.Connected);
				machine.Configure(ServerConnectionStatus.Connected).OnEntry(StartLoginSequence)
					.Permit(AuthenticationTriggers.HandleAuthenticated, ServerConnectionStatus.LoggedIn)
					.Permit(AuthenticationTriggers.HandleRejected, ServerConnectionStatus.Rejected)
					.Permit(AuthenticationTriggers.HandleAuthTimeout, ServerConnectionStatus.NoAuthResponse);
				machine.Configure(ServerConnectionStatus.LoggedIn).OnEntry(FinishLoginSequence)
					.Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect);
				machine.Configure(ServerConnectionStatus.Rejected).OnEntry(FinishLoginSequence);
				// The test reads Connecting right after the disconnect, so the path through this
				// wait state completes within that one Send call.
				machine.Configure(ServerConnectionStatus.WaitingBeforeReconnect).OnEntry(OnWaitStarted)
					.Permit(AuthenticationTriggers.ProceedAfterWait, ServerConnectionStatus.Connecting);
			}
		}

		/// <summary>
		/// Sender headers; only FromSrv matches the manager's channel.
		/// </summary>
		private static readonly Dictionary<string, string[]> FromSrv = new Dictionary<string, string[]> { { "from", new[] { "srv" } } };
		private static readonly Dictionary<string, string[]> FromOther = new Dictionary<string, string[]> { { "from", new[] { "other" } } };

		/// <summary>
		/// xUnit constructs the class for each test, so every test gets its own bus, recorder,
		/// credentials and manager.
		/// </summary>
		private readonly IBus bus = new SimpleBus();
		private readonly List<object> sent = new List<object>();
		/// <summary>
		/// Created through the rollback proxy so that changes can be refused while the manager is
		/// logged in.
		/// </summary>
		private readonly Credentials credentials = InpcRollbackProxyCreator.Instance.Create<Credentials>();
		private readonly Manager manager;

		public ConnectionManagerTests()
		{
			bus.Subscribe<ConnectChannelMessage>((m, h) => sent.Add(m), h => h.IsTo("srv"));
			bus.Subscribe<HeartBeatMessage>((m, h) => sent.Add(m), h => h.IsTo("srv"));
			bus.Subscribe<ChangeChannelParametersMessage>((m, h) => sent.Add(m), h => h.IsTo("srv"));
			manager = new Manager(bus, credentials);
		}

		[Fact]
		public void LogsInLocksCredentialsWhileLoggedInAndReconnectsAfterDisconnect()
		{
			manager.Start();
			// Start moves Disconnected to Connecting, whose entry sends a ConnectChannelMessage.
			Assert.IsType<ConnectChannelMessage>(Assert.Single(sent));

			// A ConnectedMessage from another channel is ignored, so the status stays Connecting.
			bus.Send(new ConnectedMessage(), FromOther);
			Assert.Equal(ServerConnectionStatus.Connecting, manager.Status);
			bus.Send(new ConnectedMessage(), FromSrv);
			Assert.IsType<HeartBeatMessage>(sent[1]);
			// The login wait stays open until the server answers.
			Assert.False(manager.LoginWaitTask.IsCompleted);

			bus.Send(new ConnectionPermit(), FromSrv);
			Assert.Equal(ServerConnectionStatus.LoggedIn, manager.Status);
			Assert.True(manager.LoginWaitTask.Wait(1000));

			credentials.Login = null; // an equal value is allowed
			// A different value is refused while logged in, and changing host and port returns a
			// non-null result and sends nothing, so the count stays at two.
			Assert.Throws<PropertyChangeFailedException>(() => credentials.Login = "trader");
			Assert.NotNull(manager.SetConnectHostAndPort("host", 1));
			Assert.Equal(2, sent.Count);

			// A disconnect naming another channel is ignored even when it comes from srv. Only
			// ChannelName srv triggers the reconnect, which sends a fresh connect request as the
			// third message.
			bus.Send(new DisconnectedMessage { ChannelName = "other" }, FromSrv);
			Assert.Equal(ServerConnectionStatus.LoggedIn, manager.Status);
			bus.Send(new DisconnectedMessage { ChannelName = "srv" }, FromSrv);
			Assert.Equal(ServerConnectionStatus.Connecting, manager.Status);
			Assert.IsType<ConnectChannelMessage>(sent[2]);

			// Out of LoggedIn the credentials can change again. The host and port call then
			// returns null and sends a ChangeChannelParametersMessage carrying the big-endian flag
			// passed as true.
			credentials.Login = "trader";
			Assert.Null(manager.SetConnectHostAndPort("host", 1, true));
			Assert.True(Assert.IsType<ChangeChannelParametersMessage>(sent[3]).UseBigEndian);
		}

		[Fact]
		public void RejectIsReportedAndMissingLoginAnswerTimesOut()
		{
			var events = new List<StatusChangedEventArgs>();
			// Records every status change so that the last one can be checked for its reject
			// message.
			manager.StatusChanged += (s, e) => events.Add(e);
			manager.Start();
			bus.Send(new ConnectedMessage(), FromSrv);
			var reject = new ConnectionReject(ConnectionFailure.InvalidVersion);
			bus.Send(reject, FromSrv);

			Assert.Equal(ServerConnectionStatus.Rejected, manager.Status);
			// Entering Rejected also finishes the login sequence, so the wait task completes on
			// rejection as well as on success.
			Assert.True(manager.LoginWaitTask.IsCompleted);
			Assert.Equal(ConnectionFailure.InvalidVersion, manager.LastReject.ConnectionFailure);
			Assert.Contains("InvalidVersion", manager.FailDescription.ToString());
			// Index ^1 is the last change, Connected to Rejected, and it carries the very reject
			// instance that was sent.
			Assert.Equal((ServerConnectionStatus.Connected, ServerConnectionStatus.Rejected), (events[^1].OldStatus, events[^1].NewStatus));
			Assert.Same(reject, events[^1].RejectMessage);

			// A separate manager on its own bus with a 50 ms login timeout. Handle is called
			// directly instead of through a bus send, and nothing answers the login, so only the
			// timeout trigger can move it to NoAuthResponse.
			var late = new Manager(new SimpleBus(), InpcRollbackProxyCreator.Instance.Create<Credentials>()) { LoginResponseTimeoutMs = 50 };
			late.Start();
			late.Handle(new ConnectedMessage(), FromSrv);
			Assert.True(System.Threading.SpinWait.SpinUntil(() => late.Status == ServerConnectionStatus.NoAuthResponse, 20000));
		}
	}
}
