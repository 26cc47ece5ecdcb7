/*
 * Drives a client's login to a server through a Stateless state machine. Once connected, it asks
 * the server channel on the bus for an auth server address. It then gets JWT tokens from the SSO
 * service, by password or by a one-time code, and moves on to the login step with that token.
 * Handle and a watcher thread share addressSequenceEnded, so a missing address reply fails the
 * sequence after 20 s. The tokens are kept in jwtTokenResponse and renewed through
 * AuthReconnectionTimer, which calls RefreshToken; a successful renewal raises AccessTokenUpdated.
 * Mode and version set by SetModeAndVersion go into every login message built afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvivex.ClientApi.Grpc;
using Jalvivex.ClientApi.SystemEnvironment;
using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils.JwtAuthorization;
using Jalvivex.Config.Reader;
using Com.Bramevio.Luna.Sessionservice.Api.Sso;
using NLog;
using Stateless;
using Environment = System.Environment;

namespace Jalvivex.ClientApi.Auth
{
	public class ClientToServerConnectionManager : AbstractClientToServerConnectionManager<UserLoginMessage, ITwoStepsAuthCredentialsReader>, IMessageHandler<AuthServerAddressResponse>
	{
		/// <summary>
		/// Raised only after a successful refresh, with the new access token; the first token from
		/// StartAuthSequence does not raise it.
		/// </summary>
		public event EventHandler<string> AccessTokenUpdated;
		/// <summary>
		/// Null until a token response is stored, and again for the length of each new auth
		/// attempt, because StartAuthSequence clears the tokens first.
		/// </summary>
		public string JwtToken => jwtTokenResponse?.AccessToken;

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private readonly Product product;
		private readonly ISsoServiceClientProvider ssoServiceProvider;
		/// <summary>
		/// Manual-reset event set by Handle and waited on by the watcher thread; it stays set until
		/// the next request resets it.
		/// </summary>
		private readonly ManualResetEvent addressSequenceEnded;

		/// <summary>
		/// Watcher thread for the current address request, or null once that watcher has finished;
		/// it is only swapped through Interlocked.Exchange.
		/// </summary>
		private Thread loginTimeoutReconnectorThread;
		private readonly int addressResponseTimeoutMs;

		private TradingMode tradingMode;
		private string applicationVersion;

		private ulong? lastRefreshWebIssuesTicks;

		/// <summary>
		/// Last address reply; all SSO calls (password, second factor, refresh) take realm, client
		/// id, address, port and SSL flag from it.
		/// </summary>
		private AuthServerAddressResponse authServerCredentials;
		private Tokens jwtTokenResponse;
		private readonly AuthReconnectionTimer reconnectionTimer;

		public ClientToServerConnectionManager(IBus bus, ITwoStepsAuthCredentialsReader credentials, Product product,
			string serverChannelName, ISsoServiceClientProvider ssoServiceProvider) : base(bus, credentials, serverChannelName)
		{
			addressSequenceEnded = new ManualResetEvent(false);
			addressResponseTimeoutMs = 20000;
			// RefreshToken is passed to the timer as its callback.
			reconnectionTimer = new AuthReconnectionTimer(RefreshToken);

			this.product = product;
			this.ssoServiceProvider = ssoServiceProvider;
			// The IsFromServerChannel filter means only address replies from this manager's own
			// channel reach Handle.
			bus.Subscribe<AuthServerAddressResponse>(this, IsFromServerChannel);
		}

		/// <summary>
		/// In Stateless, a trigger that is neither permitted nor ignored in the current state
		/// throws by default. So any trigger fired from an entry action or a callback must be
		/// listed for every state in which it can arrive. The main path is Connecting, Connected,
		/// AuthServerAddressRecieved, AuthTokenRecieved, LoggedIn.
		/// </summary>
		protected override void ConfigureStateMachine(StateMachine<ServerConnectionStatus, AuthenticationTriggers> stateMachine)
		{
			//Initial State (Disconnected)
			stateMachine.Configure(ServerConnectionStatus.Disconnected).Ignore(AuthenticationTriggers.Stop).
				Ignore(AuthenticationTriggers.ProceedAfterWait).Permit(AuthenticationTriggers.Start, ServerConnectionStatus.Connecting);
			stateMachine.Configure(ServerConnectionStatus.Connecting).OnEntry(() => Connect()).
				Permit(AuthenticationTriggers.HandleConnectionEstablished, ServerConnectionStatus.Connected).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			stateMachine.Configure(ServerConnectionStatus.Connected).OnEntry(() => StartAuthServerSequence()).
				Permit(AuthenticationTriggers.HandleAuthServerAddress, ServerConnectionStatus.AuthServerAddressRecieved).
				Permit(AuthenticationTriggers.HandleAuthServerAddressFail, ServerConnectionStatus.AuthServerAddressRequestFailed).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			// The entry action drops the connection, and the HandleDisconnected that follows leads
			// to WaitingBeforeReconnect and then a new Connecting.
			stateMachine.Configure(ServerConnectionStatus.AuthServerAddressRequestFailed).OnEntry(() => Disconnect()).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);
			// StartAuthSequence runs on entry and itself fires WaitingAuthCode, HandleAuthToken or
			// HandleAuthTokenReject.
			stateMachine.Configure(ServerConnectionStatus.AuthServerAddressRecieved).OnEntry(() => StartAuthSequence()).
				Permit(AuthenticationTriggers.WaitingAuthCode, ServerConnectionStatus.WaitingVerificationCode).
				Permit(AuthenticationTriggers.HandleAuthToken, ServerConnectionStatus.AuthTokenRecieved).
				Permit(AuthenticationTriggers.HandleAuthTokenReject, ServerConnectionStatus.AuthTokenFailed).
				Permit(AuthenticationTriggers.HandleAuthTimeout, ServerConnectionStatus.NoAuthResponse).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			// Unlike a timeout or a failed address request, a rejected token leads to Disconnected
			// and not to the reconnect wait, so bad credentials are not retried.
			stateMachine.Configure(ServerConnectionStatus.AuthTokenFailed).OnEntry(() => HandleAuthReject()).
				Permit(AuthenticationTriggers.HandleRejected, ServerConnectionStatus.Rejected).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.Disconnected).
				Permit(AuthenticationTriggers.ResetCredentials, ServerConnectionStatus.Disconnected).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);
			// HandleDisconnected is ignored here so that a drop while the second-factor result is being
			// reported does not leave this state; only Start, after the code is entered, moves
			// on.
			stateMachine.Configure(ServerConnectionStatus.WaitingVerificationCode).OnEntry(() => FinishLoginSequence()).Ignore(AuthenticationTriggers.HandleDisconnected).
				Permit(AuthenticationTriggers.Start, ServerConnectionStatus.Connecting).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			stateMachine.Configure(ServerConnectionStatus.AuthTokenRecieved).OnEntry(() => StartLoginSequence()).
				Permit(AuthenticationTriggers.HandleAuthenticated, ServerConnectionStatus.LoggedIn).
				Permit(AuthenticationTriggers.HandleRejected, ServerConnectionStatus.Rejected).
				Permit(AuthenticationTriggers.HandleAuthTimeout, ServerConnectionStatus.NoAuthResponse).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			// A missing auth response is handled like a failed address request: disconnect, then
			// wait and reconnect.
			stateMachine.Configure(ServerConnectionStatus.NoAuthResponse).OnEntry(() => Disconnect()).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);
			// Only ResetCredentials or Stop leave Rejected; a disconnect keeps the rejection in
			// place.
			stateMachine.Configure(ServerConnectionStatus.Rejected).OnEntry(() => FinishLoginSequence()).Ignore(AuthenticationTriggers.HandleDisconnected)
				.Permit(AuthenticationTriggers.ResetCredentials, ServerConnectionStatus.Disconnected).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			// While waiting to reconnect, repeated HandleDisconnected triggers are ignored so that several
			// failures in a row produce only one wait.
			stateMachine.Configure(ServerConnectionStatus.WaitingBeforeReconnect).OnEntry(() => OnWaitStarted()).Ignore(AuthenticationTriggers.HandleDisconnected).
				Permit(AuthenticationTriggers.ProceedAfterWait, ServerConnectionStatus.Connecting).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);
			stateMachine.Configure(ServerConnectionStatus.LoggedIn).OnEntry(() => FinishLoginSequence()).
				Permit(AuthenticationTriggers.HandleRejected, ServerConnectionStatus.Rejected).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect).
				Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);
			// HandleAuthToken is ignored while stopping because a token request that was already
			// running can still finish and fire it.
			stateMachine.Configure(ServerConnectionStatus.Stopping).OnEntry(() => DoStop()).
				Ignore(AuthenticationTriggers.Stop).
				Ignore(AuthenticationTriggers.HandleAuthToken).
				Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.Disconnected);
		}

		/// <summary>
		/// The address-reply subscription is removed before the timer and the base class are
		/// disposed.
		/// </summary>
		public override void Dispose()
		{
			Bus.Unsubscribe<AuthServerAddressResponse>(this, IsFromServerChannel);
			reconnectionTimer.Dispose();
			base.Dispose();
		}

		public void Handle(AuthServerAddressResponse message, IDictionary<string, string[]> headers)
		{
			logger.Info("Auth server address response arrived from ServerManager: {0}", message);
			// The event is set before the transition so that the timeout thread wakes without
			// timing out and does not fire HandleAuthServerAddressFail over a response that has arrived.
			addressSequenceEnded.Set();
			// The reply is stored before the transition, because the entry action of
			// AuthServerAddressRecieved reads it for its SSO calls.
			authServerCredentials = message;
			Transition(AuthenticationTriggers.HandleAuthServerAddress);
		}

		public void SetModeAndVersion(TradingMode mode, string version)
		{
			tradingMode = mode;
			applicationVersion = version;
		}

		/// <summary>
		/// JwtToken is null here if no token is stored, for example when the token request was
		/// rejected.
		/// </summary>
		protected override UserLoginMessage CreateLoginMessage()
		{
			var userLoginMessage = new UserLoginMessage
			{
				Product = product,
				Mode = tradingMode,
				VerInfo = applicationVersion,
				Is64BitOs = Environment.Is64BitOperatingSystem,
				ClrVersion = Environment.Version.ToString(),
				JwtToken = JwtToken
			};

			// A failure reading the OS, BIOS or .NET version is only logged: those fields stay
			// unset and the message is still returned.
			try
			{
				userLoginMessage.WindowsVersion = WindowsEnvironment.OsVersion;
				userLoginMessage.BiosVersion = WindowsEnvironment.BiosVersion;
				userLoginMessage.DotNetVersion = WindowsEnvironment.DotNetFramework.InstalledVersion;
			}
			catch (Exception e)
			{
				logger.Error(e, "Error getting windows environment while creating login message");
			}
			return userLoginMessage;
		}

		/// <summary>
		/// Runs on entry to Connected. It sends the address request, then starts a watcher that
		/// fails the sequence if no reply arrives in time.
		/// </summary>
		private void StartAuthServerSequence()
		{
			logger.Info("Request auth server address because of status Connected");
			addressSequenceEnded.Reset();
			Bus.SendTo(new AuthServerAddressRequest(), ServerChannelName);

			// The thread is started before it is stored, so a thread that finishes very quickly
			// can clear the field before the exchange puts it back; the exchange then interrupts only
			// the previous watcher.
			var newLoginTimeoutReconnectorThread = new Thread(AuthServerSequenceOperation) { Name = "Auth server address timeout rerequester" };
			newLoginTimeoutReconnectorThread.Start();
			ReplaceLoginTimeoutReconnectorThread(newLoginTimeoutReconnectorThread);
		}

		private void AuthServerSequenceOperation()
		{
			try
			{
				// This waits up to addressResponseTimeoutMs (20000 ms) for Handle to set the
				// event. The event is reset before each request is sent, so every wait is for the
				// response to its own request.
				bool timeoutOver = !addressSequenceEnded.WaitOne(addressResponseTimeoutMs);
				// The field is cleared so that a later replacement does not interrupt a thread
				// that has already finished.
				loginTimeoutReconnectorThread = null;

				// The resulting trigger leads to AuthServerAddressRequestFailed, whose entry
				// action disconnects, so a timeout ends in a reconnect.
				if (timeoutOver)
				{
					logger.Info("Auth server address request to {0} is timeout", ServerChannelName);
					Transition(AuthenticationTriggers.HandleAuthServerAddressFail);
				}
			}
			catch (ThreadInterruptedException)
			{
				// Interrupting is how a newer request cancels this watcher (.NET can't abort a
				// thread).
			}
			catch (InvalidOperationException)
			{
				//Input waithandle is closed - while shutdown
			}
			catch (Exception e)
			{
				logger.Error(e, "Timeout error handling of auth server address request ");
			}
		}

		private void ReplaceLoginTimeoutReconnectorThread(Thread newThread)
		{
			// The exchange is atomic, so two concurrent starts never both keep a watcher; the one
			// that loses is interrupted.
			var old = Interlocked.Exchange(ref loginTimeoutReconnectorThread, newThread);
			old?.Interrupt();
		}

		/// <summary>
		/// Which path runs depends on Credentials.Code. First run, code empty: the password request
		/// goes out. If the server then needs an OTP, the request id is saved and WaitingAuthCode
		/// fires. After the user enters the code, Start reconnects and reaches this method again
		/// with Code set, and the second-factor request is sent instead.
		/// </summary>
		private void StartAuthSequence()
		{
			logger.Info("Requesting token from auth server");
			// Clearing the old tokens first means that a failed attempt leaves no earlier token
			// for CreateLoginMessage or JwtToken.
			jwtTokenResponse = null;
			reconnectionTimer.Stop();
			reconnectionTimer.Set();
			if (string.IsNullOrEmpty(Credentials.Code))
			{
				var response = FindResponseAtAuthServer();
				if (response == null)
				{
					// A null reply covers both a failed client creation and a failed call, and
					// both are treated like rejected credentials.
					Transition(AuthenticationTriggers.HandleAuthTokenReject);
					return;
				}
				// If a one-time code is required, no token comes back yet. The request id is kept
				// and the code is cleared so that the next Start sends the code the user enters.
				if (response.OtpType != OtpType.None)
				{
					Credentials.SecondFactorId = response.SecondFactorRequestId;
					Credentials.Code = null;
					Transition(AuthenticationTriggers.WaitingAuthCode);
					return;
				}
				jwtTokenResponse = response.Tokens;
			}
			else
			{
				jwtTokenResponse = FindTokenAtAuthServer();
			}

			// The access and refresh lifetimes from the reply go to the timer only when a token
			// arrived.
			if (jwtTokenResponse != null)
			{
				reconnectionTimer.Refresh(jwtTokenResponse.AccessExpiresIn, jwtTokenResponse.RefreshExpiresIn);
			}
			// A reply whose access token is null or empty also counts as a rejection.
			Transition(string.IsNullOrEmpty(JwtToken) ? AuthenticationTriggers.HandleAuthTokenReject : AuthenticationTriggers.HandleAuthToken);
		}

		/// <summary>
		/// Timer callback that renews the tokens. It runs only in AuthTokenRecieved or LoggedIn and
		/// tries up to three times; a failed client creation and a failed call each use up one try.
		/// For example, if the client fails on tries 0 and 1 and the call succeeds on try 2, error
		/// becomes false and the loop breaks. If all three fail, Reconnect is called.
		/// </summary>
		private void RefreshToken()
		{
			reconnectionTimer.Stop();
			var request = new RefreshAuthorizationRequest
			{
				Realm = authServerCredentials.Realm,
				ClientId = authServerCredentials.ClientId,
				RefreshToken = jwtTokenResponse.RefreshToken
			};
			logger.Trace("Refreshing auth token for request address {0}", authServerCredentials.Address);
			if (Status != ServerConnectionStatus.AuthTokenRecieved
				&& Status != ServerConnectionStatus.LoggedIn)
				return;
			reconnectionTimer.Set();
			SsoService.SsoServiceClient ssoServiceClient;
			Tokens response = null;
			bool error = true;
			const int maxCount = 3;
			for (int i = 0; i < maxCount; i++)
			{
				try
				{
					ssoServiceClient = ssoServiceProvider.GetSsoServiceClient(
						authServerCredentials.Address,
						authServerCredentials.Port,
						authServerCredentials.IsSslEnabled);
				}
				catch (Exception e)
				{
					logger.Warn(e, "Something went wrong during connect to auth server. Count {0}", i);
					continue;
				}

				try
				{
					response = ssoServiceClient.refreshAuthorization(request);
					error = false;
				}
				catch (Exception e)
				{
					logger.Warn(e, "Something went wrong during refresh request to auth server. Count {0}", i);
					continue;
				}

				break;
			}

			// error stays true only if no try got through refreshAuthorization without an
			// exception.
			if (error)
			{
				logger.Error("Error while refreshing token");
				Reconnect();
				return;
			}
			// A null reply without an exception keeps the current tokens and does not re-arm the
			// timer.
			if (response == null)
				return;

			// The new tokens are stored before the event is raised, so handlers that read JwtToken
			// see the new token.
			jwtTokenResponse = response;
			AccessTokenUpdated?.Invoke(this, JwtToken);
			reconnectionTimer.Refresh(jwtTokenResponse.AccessExpiresIn, jwtTokenResponse.RefreshExpiresIn);
		}

		/// <summary>
		/// Returns null on any exception, either while creating the SSO client or during the call.
		/// A null login or password is sent as an empty string.
		/// </summary>
		private FirstFactorAuthorizationResponse FindResponseAtAuthServer()
		{
			var request = new AuthorizeByPasswordRequest
			{
				Realm = authServerCredentials.Realm,
				ClientId = authServerCredentials.ClientId,
				LoginOrEmail = Credentials.Login ?? string.Empty,
				Password = Credentials.Password ?? string.Empty
			};

			logger.Trace("Requesting auth token for request address {0} and login {1}", authServerCredentials.Address, request.LoginOrEmail);
			SsoService.SsoServiceClient ssoServiceClient;
			try
			{
				ssoServiceClient = ssoServiceProvider.GetSsoServiceClient(
					authServerCredentials.Address,
					authServerCredentials.Port,
					authServerCredentials.IsSslEnabled);
			}
			catch (Exception e)
			{
				logger.Error(e);
				return null;
			}

			FirstFactorAuthorizationResponse response;
			try
			{
				response = ssoServiceClient.authorizeByFirstFactor(request);
			}
			catch (Exception e)
			{
				logger.Error(e);
				return null;
			}

			return response;
		}

		/// <summary>
		/// Sends the code the user entered along with the SecondFactorRequestId saved by
		/// StartAuthSequence; it returns null on any exception, just as the password request does.
		/// </summary>
		private Tokens FindTokenAtAuthServer()
		{
			var request = new AuthorizeBySecondFactorRequest
			{
				Code = Credentials.Code,
				SecondFactorRequestId = Credentials.SecondFactorId
			};

			logger.Trace("Requesting auth token for request address {0} and second factor request {1}", authServerCredentials.Address, request.SecondFactorRequestId);
			SsoService.SsoServiceClient ssoServiceClient;
			try
			{
				ssoServiceClient = ssoServiceProvider.GetSsoServiceClient(
					authServerCredentials.Address,
					authServerCredentials.Port,
					authServerCredentials.IsSslEnabled);
			}
			catch (Exception e)
			{
				logger.Error(e);
				return null;
			}

			Tokens response;
			try
			{
				response = ssoServiceClient.authorizeBySecondFactor(request);
			}
			catch (Exception e)
			{
				logger.Error(e);
				return null;
			}

			return response;
		}

		private void HandleAuthReject()
		{
			// Reports the failure as InvalidLogin, which the derived manager maps to AccessDenied.
			OnConnectionReject(new ConnectionReject(ConnectionFailure.InvalidLogin, Jalvivex.Common.Utils.Strings.T("Access denied. Invalid credentials")));
		}
	}
}
