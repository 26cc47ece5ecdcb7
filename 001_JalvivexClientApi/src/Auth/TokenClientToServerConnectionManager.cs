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
            // Break and OnWait are ignored here so late timers or stop requests after a return to
            // Idle do not throw.
            stateMachine.Configure(ServerConnectionStatus.Idle)
                .Ignore(AuthenticationTriggers.Break)
                .Ignore(AuthenticationTriggers.OnWait)
                .Permit(AuthenticationTriggers.Init, ServerConnectionStatus.Connecting);

            // Entering Connecting starts the connect attempt; a Disconnect goes to Wait so a retry
            // can follow via OnWait.
            stateMachine.Configure(ServerConnectionStatus.Connecting)
                .OnEntry(Connect)
                .Permit(AuthenticationTriggers.Connect, ServerConnectionStatus.Connected)
                .Permit(AuthenticationTriggers.Disconnect, ServerConnectionStatus.Wait)
                .Permit(AuthenticationTriggers.Break, ServerConnectionStatus.Stopping);

            // SendFailed is routed to InvalidVersion rather than straight to a retry.
            stateMachine.Configure(ServerConnectionStatus.Connected)
                .OnEntry(StartLoginSequence)
                .Permit(AuthenticationTriggers.SendFailed, ServerConnectionStatus.InvalidVersion)
                .Permit(AuthenticationTriggers.SendInfoRequest, ServerConnectionStatus.LoggedIn)
                .Permit(AuthenticationTriggers.InfoReceived, ServerConnectionStatus.Disconnected)
                .Permit(AuthenticationTriggers.Disconnect, ServerConnectionStatus.Wait)
                .Permit(AuthenticationTriggers.Break, ServerConnectionStatus.Stopping);

            stateMachine.Configure(ServerConnectionStatus.Disconnected)
                .OnEntry(Disconnect)
                .Permit(AuthenticationTriggers.Disconnect, ServerConnectionStatus.Wait)
                .Permit(AuthenticationTriggers.Break, ServerConnectionStatus.Idle);

            // Disconnect is ignored while finishing login so a drop during this step does not
            // leave the state.
            stateMachine.Configure(ServerConnectionStatus.LoggedIn)
                .OnEntry(FinishLoginSequence)
                .Ignore(AuthenticationTriggers.Disconnect)
                .Permit(AuthenticationTriggers.SuccessLogin, ServerConnectionStatus.Idle)
                .Permit(AuthenticationTriggers.Break, ServerConnectionStatus.Idle);

            // Wait returns to Connecting only on OnWait, giving a retry loop of Connecting, Wait,
            // Connecting until Break moves to Idle.
            stateMachine.Configure(ServerConnectionStatus.Wait)
                .OnEntry(OnWaitStarted)
                .Ignore(AuthenticationTriggers.Disconnect)
                .Permit(AuthenticationTriggers.OnWait, ServerConnectionStatus.Connecting)
                .Permit(AuthenticationTriggers.Break, ServerConnectionStatus.Idle);

            // InvalidVersion shares the login-finishing entry action with LoggedIn.
            stateMachine.Configure(ServerConnectionStatus.InvalidVersion)
                .OnEntry(FinishLoginSequence)
                .Permit(AuthenticationTriggers.SendInfoRequest, ServerConnectionStatus.LoggedIn)
                .Permit(AuthenticationTriggers.Disconnect, ServerConnectionStatus.Wait)
                .Permit(AuthenticationTriggers.Break, ServerConnectionStatus.Stopping);

            // Stopping only leaves on Disconnect, so DoStop must lead to a Disconnect trigger or
            // the machine stays here.
            stateMachine.Configure(ServerConnectionStatus.Stopping)
                .OnEntry(DoStop)
                .Permit(AuthenticationTriggers.Disconnect, ServerConnectionStatus.Idle);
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
