/*
 * Drives one connection to a named server channel through connect, login, reject and reconnect,
 * using a Stateless machine whose states a subclass sets up in ConfigureStateMachine. Bus messages
 * from the channel (connected, disconnected, permit, reject) fire its triggers, and every
 * transition updates Status and raises StatusChanged. StartLoginSequence sends the login and
 * queues a pool worker that fires HandleAuthTimeout if FinishLoginSequence does not signal in
 * time. OnWaitStarted blocks for a reconnect wait that doubles up to 30 s, and Stop wakes it
 * through a shared event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Common.Utils;
using Stateless;
using NLog;
using Jalvivex.Common.Threading.Tasks;
using Environment = Jalvivex.Common.Utils.Environment.OperatingSystemEnvironment;

namespace Jalvivex.Common.Auth
{
    public abstract class AbstractConnectionManager<TLoginMessage, TCredentials> :
        IConnectionManager,
        IMessageHandler<ConnectedMessage>,
        IMessageHandler<ConnectingMessage>,
        IMessageHandler<DisconnectedMessage>,
        IMessageHandler<ConnectionPermit>,
        IMessageHandler<ConnectionReject>
        where TLoginMessage : class
        where TCredentials : INotifyPropertyChangingEx
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Upper bound for the reconnect wait: OnWaitStarted clamps the doubled wait to it, and
        /// StartingReconnectTimeoutMs refuses any larger start.
        /// </summary>
        private static readonly TimeSpan FinalReconnectTimeout = TimeSpan.FromMilliseconds(30000);

        /// <summary>
        /// First reconnect wait, used again after a reset. With the default 200 ms the waits run
        /// 200, 400, 800 … 25600, then 30000 from then on.
        /// </summary>
        private TimeSpan _startingReconnectTimeout = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// How long after the last successful login a wait must start for OnWaitStarted to drop the
        /// wait back to the starting value.
        /// </summary>
        private TimeSpan _reconnectTimeoutResetInterval = TimeSpan.FromMinutes(10);

        private readonly TCredentials _credentials;

        /// <summary>
        /// How long the login worker waits for FinishLoginSequence before it fires
        /// HandleAuthTimeout.
        /// </summary>
        private TimeSpan _loginResponseTimeout = TimeSpan.FromMilliseconds(10000);

        /// <summary>
        /// Set by FinishLoginSequence and cleared by AbortLoginSequence; the login worker and
        /// LoginWaitTask both wait on it, and being manual-reset it stays set for every waiter.
        /// </summary>
        private readonly ManualResetEvent _loginSequenceEnded;
        /// <summary>
        /// Signalled by Stop to cut short a wait blocked in OnWaitStarted; auto-reset, so one
        /// signal releases one wait.
        /// </summary>
        private readonly AutoResetEvent _abortedWaiting;

        /// <summary>
        /// Belongs to the newest login worker; cancelling it makes that worker return without
        /// firing a trigger. Null when no login is pending.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Current reconnect wait as a TimeSpan; OnWaitStarted doubles it after each wait.
        /// </summary>
        private TimeSpan _reconnectTimeoutMs;

        /// <summary>
        /// Tick count of the last FinishLoginSequence; null before the first login and after a
        /// reset.
        /// </summary>
        private int? _lastSuccessfulLogin;

        /// <summary>
        /// Kept so the Rejected status event and FailDescription can report the reason; Start
        /// clears it.
        /// </summary>
        private ConnectionReject _lastRejectMessage;

        private readonly StateMachine<ServerConnectionStatus, AuthenticationTriggers> _stateMachine;

        /// <summary>
        /// Called once from the constructor, after the transition hook is attached, to add the
        /// states and triggers.
        /// </summary>
        protected abstract void ConfigureStateMachine(StateMachine<ServerConnectionStatus, AuthenticationTriggers> stateMachine);
        /// <summary>
        /// Builds the message SendLogin sends on each login attempt.
        /// </summary>
        protected abstract TLoginMessage CreateLoginMessage();

        /// <summary>
        /// Every subscription filters on IsFromServerChannel, so only messages from this channel
        /// reach the Handle methods; Dispose removes them with the same predicate.
        /// </summary>
        protected AbstractConnectionManager(IBus bus, TCredentials credentials, string serverChannelName)
        {
            Bus = bus;
            _credentials = credentials;
            ServerChannelName = serverChannelName;

            _reconnectTimeoutMs = _startingReconnectTimeout;

            _loginSequenceEnded = new ManualResetEvent(false);
            _abortedWaiting = new AutoResetEvent(false);

            _credentials.PropertyChangingEx += OnCredentialsPropertyChangingEx;

            Bus.Subscribe<ConnectingMessage>(this, IsFromServerChannel);
            Bus.Subscribe<ConnectedMessage>(this, IsFromServerChannel);
            Bus.Subscribe<DisconnectedMessage>(this, IsFromServerChannel);

            Bus.Subscribe<ConnectionPermit>(this, IsFromServerChannel);
            Bus.Subscribe<ConnectionReject>(this, IsFromServerChannel);

            // The machine starts in Disconnected. OnTransitioned is attached before
            // ConfigureStateMachine so that every later transition keeps Status in step and raises
            // StatusChanged.
            _stateMachine = new StateMachine<ServerConnectionStatus, AuthenticationTriggers>(ServerConnectionStatus.Disconnected);
            _stateMachine.OnTransitioned(RaiseStatusChanged);

            ConfigureStateMachine(_stateMachine);

            // Assigned directly because no transition has run yet to set it.
            Status = _stateMachine.State;
        }

        protected IBus Bus { get; }

        /// <summary>
        /// Cancels any pending login worker before dropping the subscriptions, so that worker
        /// returns at its next cancellation check.
        /// </summary>
        public virtual void Dispose()
        {
            _credentials.PropertyChangingEx -= OnCredentialsPropertyChangingEx;

            AbortLoginSequence();

            Bus.Unsubscribe<ConnectingMessage>(this, IsFromServerChannel);
            Bus.Unsubscribe<ConnectedMessage>(this, IsFromServerChannel);
            Bus.Unsubscribe<DisconnectedMessage>(this, IsFromServerChannel);

            Bus.Unsubscribe<ConnectionPermit>(this, IsFromServerChannel);
            Bus.Unsubscribe<ConnectionReject>(this, IsFromServerChannel);
        }

        /// <summary>
        /// Aborts the login and sends the disconnect request; it fires no trigger itself.
        /// </summary>
        protected void DoStop()
        {
            Logger.Debug($"Stopping connection to {ServerChannelName}");

            Disconnect();
        }

        /// <summary>
        /// Runs after every transition and writes the destination into Status first, so handlers
        /// read the new state. For a Rejected destination the event args carry the last reject
        /// message instead of the destination status.
        /// </summary>
        private void RaiseStatusChanged(StateMachine<ServerConnectionStatus, AuthenticationTriggers>.Transition transition)
        {
            Logger.Debug("Channel {0} changing status from {1} to {2} because of the {3}", 
                ServerChannelName, transition.Source, transition.Destination, transition.Trigger);

            Status = transition.Destination;

            if (Status == ServerConnectionStatus.Rejected)
            {
                EventUtil.Raise(StatusChanged, this, new StatusChangedEventArgs(transition.Source, _lastRejectMessage, ServerChannelName));
            }
            else
            {
                EventUtil.Raise(StatusChanged, this, new StatusChangedEventArgs(transition.Source, transition.Destination, ServerChannelName));
            }
        }

        /// <summary>
        /// Blocks the calling thread for the current wait, doubles the wait for next time, then
        /// fires ProceedAfterWait. Example: a wait of 16000 ms becomes 32000, which is clamped to
        /// 30000.
        /// </summary>
        protected void OnWaitStarted()
        {
            // Elapsed milliseconds since the last login are compared with the reset interval. With
            // the defaults, a wait that starts 10 minutes or more after the last login drops back
            // to 200 ms.
            if (_lastSuccessfulLogin.HasValue && Environment.GetTickCount32Past(_lastSuccessfulLogin.Value) >= _reconnectTimeoutResetInterval.TotalMilliseconds)
            {
                _lastSuccessfulLogin = null;
                _reconnectTimeoutMs = _startingReconnectTimeout;

                Logger.Info($"Reconnect timeout has been reset for {ServerChannelName}");
            }

            Logger.Info("Waiting {0} ms before reconnect to {1}", _reconnectTimeoutMs, ServerChannelName);

            // True when Stop signalled the event; in both cases the wait is doubled afterwards.
            if (_abortedWaiting.WaitOne(_reconnectTimeoutMs))
            {
                Logger.Info("Aborted awaiting before reconnect to {0}", ServerChannelName);
            }

            _reconnectTimeoutMs = _reconnectTimeoutMs.Add(_reconnectTimeoutMs);
            if (_reconnectTimeoutMs > FinalReconnectTimeout)
            {
                _reconnectTimeoutMs = FinalReconnectTimeout;
            }

            // Skips the trigger if Stop or a message moved the machine out of
            // WaitingBeforeReconnect during the wait; firing it there would make Transition throw.
            if (Status == ServerConnectionStatus.WaitingBeforeReconnect)
            {
                Transition(AuthenticationTriggers.ProceedAfterWait);
            }
        }

        public void SetReconnectTimeoutResetInterval(TimeSpan value)
        {
            _reconnectTimeoutResetInterval = value;
        }

        /// <summary>
        /// Vetoes credential changes while logged in; setting a property to its current value is
        /// still allowed.
        /// </summary>
        private void OnCredentialsPropertyChangingEx(object sender, PropertyChangingExEventArgs e)
        {
            if (Status == ServerConnectionStatus.LoggedIn && !Equals(e.OldValue, e.NewValue))
            {
                e.AllowChange = false;
                e.RejectReason = "Can't change credentials while logged in";
            }
        }

        protected bool IsFromServerChannel(IDictionary<string, string[]> headers)
        {
            return BusPredicates.IsFrom(headers, ServerChannelName);
        }

        public string ServerChannelName { get; }

        protected TCredentials Credentials => _credentials;

        /// <summary>
        /// Convert.ToInt32 rounds fractional milliseconds to the nearest integer.
        /// </summary>
        [VisibleForTesting]
        public int LoginResponseTimeoutMs
        {
            get { return Convert.ToInt32(_loginResponseTimeout.TotalMilliseconds); }
            set { _loginResponseTimeout = TimeSpan.FromMilliseconds(value); }
        }

        /// <summary>
        /// Rejects values above the 30000 ms cap. If the current wait is below the new start, the
        /// wait is raised to it: a current 200 with a new start of 1000 gives 1000, while a current
        /// 1600 stays at 1600.
        /// </summary>
        [VisibleForTesting]
        public int StartingReconnectTimeoutMs
        {
            get { return Convert.ToInt32(_startingReconnectTimeout.TotalMilliseconds); }
            set
            {
                if (value > FinalReconnectTimeout.TotalMilliseconds)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "Starting reconnect time is too big");
                }

                _startingReconnectTimeout = TimeSpan.FromMilliseconds(value);

                if (_reconnectTimeoutMs < _startingReconnectTimeout)
                {
                    _reconnectTimeoutMs = TimeSpan.FromMilliseconds(value);
                }
            }
        }

        /// <summary>
        /// The last reject the server sent since Start, or null.
        /// </summary>
        public ConnectionReject LastReject => _lastRejectMessage;

        /// <summary>
        /// Why the last attempt was rejected, or null when it was not.
        /// </summary>
        public LocalizedString FailDescription => FindFailDescription(_lastRejectMessage);

        /// <summary>
        /// Returns null when there is no reject, so FailDescription is null before any rejection
        /// and after Start. Otherwise it formats the reject's ConnectionFailure.
        /// </summary>
        protected virtual LocalizedString FindFailDescription(ConnectionReject reject)
        {
            return reject == null ? null : Strings.T("Connection to {0} rejected: {1}", ServerChannelName, reject.ConnectionFailure);
        }

        /// <summary>
        /// Points the server channel at another address, used from the next connect on. Like the
        /// credentials it is locked while logged in; returns the reason when refused, else null.
        /// </summary>
        public LocalizedString SetConnectHostAndPort(string host, int port, bool useBigEndian = false)
        {
            // The same lock applies here as for the credentials.
            if (Status == ServerConnectionStatus.LoggedIn)
            {
                return Strings.T("Can't change the address of {0} while logged in", ServerChannelName);
            }

            // The new host and port go to the channel as a message; nothing is stored in this
            // class.
            Send(new ChangeChannelParametersMessage(host, port, useBigEndian));
            return null;
        }

        public ServerConnectionStatus Status { get; private set; }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public Task LoginWaitTask
        {
            get
            {
                // LoggedIn and Rejected give a completed task holding the status. Any other state
                // gives a task over _loginSequenceEnded, which FinishLoginSequence sets.
                var status = this.Status;
                if (status == ServerConnectionStatus.LoggedIn || status == ServerConnectionStatus.Rejected)
                {
                    return Jalvivex.Common.Threading.Tasks.TaskFactory.FromResult(status);
                }
                return _loginSequenceEnded.AsTask();
            }
        }

        /// <summary>
        /// Polls on a pool thread for up to 3 s for the machine to reach Disconnected. If it does
        /// not, fires HandleDisconnected to force it, and the task faults if the current state
        /// refuses that trigger.
        /// </summary>
        public Task EnsureDisconnectedAsync()
        {
            return Task.Run(() =>
            {
                if (!SpinWait.SpinUntil(
                    () => _stateMachine.State == ServerConnectionStatus.Disconnected, TimeSpan.FromSeconds(3)))
                {
                    Logger.Warn("Timeout of disconnection from {0}. Current state is {1}", 
                        ServerChannelName,
                        _stateMachine.State);

                    Transition(AuthenticationTriggers.HandleDisconnected);
                }
            });
        }

        protected void Send<T>(T message)
            where T : class
        {
            Bus.SendTo(message, ServerChannelName);
        }

        /// <summary>
        /// Aborts any pending login first, so its timeout worker stops before the new connection
        /// starts.
        /// </summary>
        protected void Connect()
        {
            Logger.Info($"Sending connect message to {ServerChannelName}");
            AbortLoginSequence();

            Send(new ConnectChannelMessage());
        }

        protected void Disconnect()
        {
            AbortLoginSequence();

            Logger.Info($"Sending disconnect message to {ServerChannelName}");
            Send(new DisconnectChannelMessage());
        }

        private void SendLogin()
        {
            Logger.Info("Sending login {0} to {1}", typeof(TLoginMessage).Name, ServerChannelName);

            Send(CreateLoginMessage());
        }

        #region Server 

        public void Handle(ConnectingMessage message, IDictionary<string, string[]> headers)
        {
            Logger.Debug("Channel {0} in connecting, state {1}", ServerChannelName, Status);
        }

        /// <summary>
        /// Clears any earlier login state before firing HandleConnectionEstablished.
        /// </summary>
        public void Handle(ConnectedMessage message, IDictionary<string, string[]> headers)
        {
            Logger.Info("Connected to {0}", ServerChannelName);

            AbortLoginSequence();

            Transition(AuthenticationTriggers.HandleConnectionEstablished);
        }

        public void Handle(DisconnectedMessage message, IDictionary<string, string[]> headers)
        {
            // On top of the header filter, the message's own ChannelName must match; a mismatch
            // throws instead of changing this connection's state.
            if (message.ChannelName != ServerChannelName)
            {
                throw new InvalidOperationException($"{typeof(DisconnectedMessage).Name} from {message.ChannelName} came to {ServerChannelName} server");
            }

            Logger.Info("Disconnected from {0}", ServerChannelName);

            AbortLoginSequence();

            Transition(AuthenticationTriggers.HandleDisconnected);
        }

        #endregion

        public void Handle(ConnectionPermit message, IDictionary<string, string[]> headers)
        {
            Logger.Info("Permitted connection to {0}", ServerChannelName);
            OnConnectionPermit();
        }

        /// <summary>
        /// Virtual so a subclass can add steps; the base only fires HandleAuthenticated.
        /// </summary>
        protected virtual void OnConnectionPermit()
        {
            Transition(AuthenticationTriggers.HandleAuthenticated);
        }

        public void Handle(ConnectionReject message, IDictionary<string, string[]> headers)
        {
            Logger.Warn("Rejected connection from {0}, reason: ({1}) {2}",
                ServerChannelName, message.ConnectionFailure, message.Message);
            OnConnectionReject(message);
        }

        protected virtual void OnConnectionReject(ConnectionReject message)
        {
            // Stored before firing, so RaiseStatusChanged can put it into the Rejected event.
            _lastRejectMessage = message;

            Transition(AuthenticationTriggers.HandleRejected);
        }

        /// <summary>
        /// Resets the login-ended event and cancels the current worker's token. The
        /// null-conditional lets it run when no login is pending.
        /// </summary>
        private void AbortLoginSequence()
        {
            _loginSequenceEnded.Reset();

            _tokenSource?.Cancel();
            _tokenSource = null;
        }

        /// <summary>
        /// Pool worker for one login attempt: waits on _loginSequenceEnded for up to the response
        /// timeout. It fires HandleAuthTimeout only if the event stayed unset and its token was not
        /// cancelled; cancellation is checked again after the wait because AbortLoginSequence or a
        /// newer StartLoginSequence may have run in the meantime.
        /// </summary>
        private void ThreadWaitingMethod(object cts)
        {
            var tokenSource = cts as CancellationTokenSource;
            if (tokenSource == null)
            {
                return;
            }

            try
            {
                if (tokenSource.IsCancellationRequested)
                {
                    return;
                }

                var timeout = !_loginSequenceEnded.WaitOne(_loginResponseTimeout);

                if (tokenSource.IsCancellationRequested)
                {
                    return;
                }

                if (timeout)
                {
                    Logger.Info($"Timeout of the login to {ServerChannelName}");

                    if (tokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // If the current state does not accept HandleAuthTimeout, Transition throws
                    // InvalidOperationException, and the catch below drops it silently.
                    Transition(AuthenticationTriggers.HandleAuthTimeout);
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch(InvalidOperationException)
            {
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Login timeout handling error");
            }
        }

        /// <summary>
        /// Sends the login, cancels any earlier worker and queues a new one with a fresh token, so
        /// only the newest worker can fire the timeout.
        /// </summary>
        protected void StartLoginSequence()
        {
            SendLogin();

            _tokenSource?.Cancel();

            _tokenSource = new CancellationTokenSource();

            ThreadPool.QueueUserWorkItem(ThreadWaitingMethod, _tokenSource);
        }

        /// <summary>
        /// Releases the login worker with no timeout and records the tick count that OnWaitStarted
        /// uses to decide on a reset.
        /// </summary>
        protected void FinishLoginSequence()
        {
            _loginSequenceEnded.Set();

            _lastSuccessfulLogin = System.Environment.TickCount;
        }

        /// <summary>
        /// Stateless throws InvalidOperationException when a trigger is not permitted in the
        /// current state. The rethrow keeps that type, so callers that catch it still work, and
        /// adds the channel name.
        /// </summary>
        protected void Transition(AuthenticationTriggers trigger)
        {
            try
            {
                _stateMachine.Fire(trigger);
            }
            catch(InvalidOperationException ex)
            {
                throw new InvalidOperationException("Unable to change state of the connection to " + ServerChannelName + ": " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Clears the last reject so LastReject and FailDescription describe only this run.
        /// </summary>
        public virtual void Start()
        {
            _lastRejectMessage = null;
            Transition(AuthenticationTriggers.Start);
        }

        /// <summary>
        /// Checks CanFire first, but still catches InvalidOperationException because the state can
        /// change between the check and Start; returns false instead of throwing.
        /// </summary>
        public bool SafeStart()
        {
            if (!_stateMachine.CanFire(AuthenticationTriggers.Start))
            {
                Logger.Debug("Can't start connection to {0}: connection is in {1} state", ServerChannelName, Status);
                return false;
            }

            try
            {
                Start();
                return true;
            }
            catch (InvalidOperationException ex)
            {
                Logger.Debug("Can't start connection to {0}: {1}", ServerChannelName, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Signals first so a thread blocked in OnWaitStarted returns at once, then fires Stop. The
        /// Reset afterwards clears the signal if no wait consumed it, so a later wait is not cut
        /// short.
        /// </summary>
        public void Stop()
        {
            _abortedWaiting.Set();

            Transition(AuthenticationTriggers.Stop);

            _abortedWaiting.Reset();
        }

        /// <summary>
        /// Only sends the disconnect; what follows depends on the transitions set up in
        /// ConfigureStateMachine.
        /// </summary>
        public void Reconnect()
        {
            Logger.Info("Reconnecting to {0}", ServerChannelName);

            Disconnect();
        }
    }
}
