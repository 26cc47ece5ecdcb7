using Jalvivex.Common.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Config.Reader;
using Stateless;

namespace Jalvivex.ClientApi.Auth
{
    /// <summary>
    /// Connection manager that signs in with a token and drives each server connection through a
    /// Stateless state machine.
    /// </summary>
    public class TokenClientToServerConnectionManager : AbstractClientToServerConnectionManager<TokenLoginMessage, ITokenCredentialsReader>
    {
        private readonly ITradingModeIdentity _tradingModeIdentity;

        public TokenClientToServerConnectionManager(IBus bus,
            ITokenCredentialsReader credentials,
            string serverChannelName,
            ITradingModeIdentity identity)
            : base(bus, credentials, serverChannelName)
        {
            _tradingModeIdentity = identity;
        }

        /// <summary>
        /// Any trigger not permitted or ignored in the current state makes Stateless throw, so
        /// every new trigger must be added to each state that can receive it.
        /// </summary>
        protected override void ConfigureStateMachine(StateMachine<ServerConnectionStatus, AuthenticationTriggers> stateMachine)
        {
            // Stop and ProceedAfterWait are ignored here so late timers or stop requests after a
            // return to Disconnected do not throw.
            stateMachine.Configure(ServerConnectionStatus.Disconnected)
                .Ignore(AuthenticationTriggers.Stop)
                .Ignore(AuthenticationTriggers.ProceedAfterWait)
                .Permit(AuthenticationTriggers.Start, ServerConnectionStatus.Connecting);

            // Entering Connecting starts the connect attempt; a disconnect goes to
            // WaitingBeforeReconnect so a retry can follow via ProceedAfterWait.
            stateMachine.Configure(ServerConnectionStatus.Connecting)
                .OnEntry(Connect)
                .Permit(AuthenticationTriggers.HandleConnectionEstablished, ServerConnectionStatus.Connected)
                .Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect)
                .Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);

            // A permit leads to LoggedIn and a reject to Rejected, not straight to a retry.
            stateMachine.Configure(ServerConnectionStatus.Connected)
                .OnEntry(StartLoginSequence)
                .Permit(AuthenticationTriggers.HandleAuthenticated, ServerConnectionStatus.LoggedIn)
                .Permit(AuthenticationTriggers.HandleRejected, ServerConnectionStatus.Rejected)
                .Permit(AuthenticationTriggers.HandleAuthTimeout, ServerConnectionStatus.NoAuthResponse)
                .Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect)
                .Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);

            stateMachine.Configure(ServerConnectionStatus.NoAuthResponse)
                .OnEntry(Disconnect)
                .Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect)
                .Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);

            // HandleDisconnected is ignored once rejected, so the drop that follows a reject does
            // not leave the state for a retry.
            stateMachine.Configure(ServerConnectionStatus.Rejected)
                .OnEntry(FinishLoginSequence)
                .Ignore(AuthenticationTriggers.HandleDisconnected)
                .Permit(AuthenticationTriggers.ResetCredentials, ServerConnectionStatus.Disconnected)
                .Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);

            // WaitingBeforeReconnect returns to Connecting only on ProceedAfterWait, giving a retry
            // loop of Connecting, WaitingBeforeReconnect, Connecting until Stop moves to Disconnected.
            stateMachine.Configure(ServerConnectionStatus.WaitingBeforeReconnect)
                .OnEntry(OnWaitStarted)
                .Ignore(AuthenticationTriggers.HandleDisconnected)
                .Permit(AuthenticationTriggers.ProceedAfterWait, ServerConnectionStatus.Connecting)
                .Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Disconnected);

            // LoggedIn shares the login-finishing entry action with Rejected; a drop here retries.
            stateMachine.Configure(ServerConnectionStatus.LoggedIn)
                .OnEntry(FinishLoginSequence)
                .Permit(AuthenticationTriggers.HandleRejected, ServerConnectionStatus.Rejected)
                .Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.WaitingBeforeReconnect)
                .Permit(AuthenticationTriggers.Stop, ServerConnectionStatus.Stopping);

            // Stopping only leaves on HandleDisconnected, so DoStop must lead to that trigger or
            // the machine stays here.
            stateMachine.Configure(ServerConnectionStatus.Stopping)
                .OnEntry(DoStop)
                .Permit(AuthenticationTriggers.HandleDisconnected, ServerConnectionStatus.Disconnected);
        }

        /// <summary>
        /// Login carries the trading mode held at send time, so the mode must be set before
        /// connecting.
        /// </summary>
        protected override TokenLoginMessage CreateLoginMessage()
        {
            return new TokenLoginMessage(_tradingModeIdentity.TradingMode, Credentials.JwtToken);
        }
    }
}
