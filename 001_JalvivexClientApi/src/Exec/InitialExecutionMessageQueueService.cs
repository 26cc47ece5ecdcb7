/*
 * Re-publishes order, status, position, execution and risk messages from individual
 * execution-server channels under the single From header "ExecutionServer". For non-manager users
 * each message is forwarded at once. For managers, a server login opens a per-channel queue with
 * an unset event, and messages are held until that channel's InitialDataBrackets arrives. The
 * brackets message is forwarded, then a background drain sends the held messages and sets the
 * event, after which messages pass straight through. Start subscribes, and Stop or Dispose
 * unsubscribes and drops all queue state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Auth;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Risks.TraderState;
using NLog;

namespace Jalvivex.ClientApi.Exec
{
    public class InitialExecutionMessageQueueService : ServerLoggedInListener,
        IMessageHandler<Order>, IMessageHandler<OrderStatusUpdate>, IMessageHandler<Position>,
        IMessageHandler<Execution>, IMessageHandler<RiskStatusChanged>, IMessageHandler<InitialDataBrackets>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Pending send actions per channel name. A queue is created on login, filled while the
        /// channel's event is unset, and emptied by whichever caller dequeues first.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentQueue<System.Action>> _messageQueues =
            new ConcurrentDictionary<string, ConcurrentQueue<System.Action>>();

        /// <summary>
        /// Per-channel gate: unset while the channel waits for its InitialDataBrackets and set once
        /// the drain has finished. It is only tested with a zero timeout, so nothing here blocks.
        /// </summary>
        private readonly ConcurrentDictionary<string, ManualResetEvent> _queueEmptyEvents =
            new ConcurrentDictionary<string, ManualResetEvent>();

        private readonly IBus _bus;
        /// <summary>
        /// Cached manager check. Null means it has not been evaluated yet, and Stop sets it back to
        /// null so the next use asks the current user service again.
        /// </summary>
        private bool? _isManager;
        private readonly ICurrentUserService _currentUserService;

        public InitialExecutionMessageQueueService(ICurrentUserService currentUserService,
            IServersMultiplexor serversMultiplexor, IBus bus) : base(serversMultiplexor, new[] { "ExecutionServer" })
        {
            _currentUserService = currentUserService;
            _bus = bus;
        }

        private bool _isStarted;

        private bool _isDisposed;

        public override void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            base.Dispose();
            Stop();
        }

        private bool IsManager => _isManager ?? (_isManager = _currentUserService.IsManagerOrFailSync()).Value;

        public void Start()
        {
            // Every subscription is filtered by IsFromSomeExeServer, so only messages from a
            // specific execution-server channel reach the handlers.
            _bus.Subscribe<Order>(this, IsFromSomeExeServer);
            _bus.Subscribe<OrderStatusUpdate>(this, IsFromSomeExeServer);
            _bus.Subscribe<Position>(this, IsFromSomeExeServer);
            _bus.Subscribe<Execution>(this, IsFromSomeExeServer);
            _bus.Subscribe<RiskStatusChanged>(this, IsFromSomeExeServer);
            _bus.Subscribe<InitialDataBrackets>(this, IsFromSomeExeServer);
            _isStarted = true;
        }

        public void Stop()
        {
            if (!_isStarted)
            {
                return;
            }

            _isStarted = false;
            _bus.Unsubscribe<Order>(this, IsFromSomeExeServer);
            _bus.Unsubscribe<OrderStatusUpdate>(this, IsFromSomeExeServer);
            _bus.Unsubscribe<Position>(this, IsFromSomeExeServer);
            _bus.Unsubscribe<Execution>(this, IsFromSomeExeServer);
            _bus.Unsubscribe<RiskStatusChanged>(this, IsFromSomeExeServer);
            _bus.Unsubscribe<InitialDataBrackets>(this, IsFromSomeExeServer);
            // Clearing both maps means that after a later Start, manager traffic is logged and
            // dropped until each server logs in again.
            _messageQueues.Clear();
            _queueEmptyEvents.Clear();
            _isManager = null;
        }

        #region Message Handlers

        public void Handle(Order message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(OrderStatusUpdate message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(Position message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(Execution message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(RiskStatusChanged message, IDictionary<string, string[]> headers)
        {
            RedirectMessage(message, headers);
        }

        public void Handle(InitialDataBrackets message, IDictionary<string, string[]> headers)
        {
            // The brackets message itself goes out first, ahead of anything queued for its
            // channel. For managers it then releases that channel's held messages.
            _bus.SendObject(message, BusHeadersBuilder.FromHeader("ExecutionServer"));
            if (IsManager)
            {
                StartSendingFromQueue(BusPredicates.From(headers));
            }
        }

        private void RedirectMessage(object message, IDictionary<string, string[]> headers)
        {
            if (!IsManager)
            {
                _bus.SendObject(message, BusHeadersBuilder.FromHeader("ExecutionServer"));
                return;
            }

            var serverChannelName = BusPredicates.From(headers);
            if (string.IsNullOrWhiteSpace(serverChannelName))
            {
                Logger.Error("Empty headers in message {0}", message);
                return;
            }

            // A channel with no queue has not passed HandleServerLoggedIn since the last Stop, so
            // the message is dropped.
            if (!_messageQueues.TryGetValue(serverChannelName, out var queue) ||
                !_queueEmptyEvents.TryGetValue(serverChannelName, out ManualResetEvent resetEvent))
            {
                Logger.Error("Got message {0}, for not started channel {1}", message, serverChannelName);
                return;
            }

            // If the event is already set, anything still queued is flushed first so earlier
            // messages keep their order, and then this one is sent directly.
            if (resetEvent.WaitOne(TimeSpan.Zero))
            {
                SendExistingMessages(queue);
                _bus.SendObject(message, BusHeadersBuilder.FromHeader("ExecutionServer"));
            }
            else
            {
                // The message is captured in a closure and sent later by the drain in
                // StartSendingFromQueue, or here if that drain finished meanwhile.
                queue.Enqueue(() => _bus.SendObject(message, BusHeadersBuilder.FromHeader("ExecutionServer")));
                // Re-check after enqueueing. If the drain set the event between the first check
                // and the enqueue, this action would otherwise wait for the next message.
                if (resetEvent.WaitOne(TimeSpan.Zero))
                {
                    SendExistingMessages(queue);
                }
            }
        }

        private bool IsFromSomeExeServer(IDictionary<string, string[]> obj)
        {
            // Accepts a From value whose general channel name is "ExecutionServer" but that is not
            // that name itself. The header this class sends with is therefore rejected, so
            // forwarded messages are not handled again.
            var from = obj != null ? BusPredicates.From(obj) : null;
            return from != null && from != "ExecutionServer" && ChannelNames.GeneralChannelName(from) == "ExecutionServer";
        }

        protected override void HandleServerLoggedIn(string serverChannelName, IList<string> capabilities)
        {
            if (!IsManager)
            {
                return;
            }

            StartQueue(serverChannelName);
        }

        #endregion

        #region Queue Private Impl

        private void StartSendingFromQueue(string serverChannelName)
        {
            if (_messageQueues.TryGetValue(serverChannelName, out var queue) &&
                _queueEmptyEvents.TryGetValue(serverChannelName, out var resetEvent))
            {
                // The drain runs on a long-running task so the bus handler returns at once. The
                // event is set only after the queue has been emptied.
                Task.Factory.StartNew(() =>
                {
                    SendExistingMessages(queue);
                    resetEvent.Set();
                }, TaskCreationOptions.LongRunning);
            }
        }

        private void SendExistingMessages(ConcurrentQueue<System.Action> queue)
        {
            // ConcurrentQueue gives each action to exactly one caller, so the drain task and
            // RedirectMessage can empty the same queue concurrently without sending anything
            // twice.
            while (queue.TryDequeue(out var action))
            {
                action();
            }
        }

        private void StartQueue(string serverChannelName)
        {
            // On a repeated login the existing event is reused and reset, which puts the channel
            // back into queueing mode. An existing queue keeps the actions already in it.
            var resetEvent = _queueEmptyEvents.GetOrAdd(serverChannelName, new ManualResetEvent(false));
            resetEvent.Reset();
            _messageQueues.GetOrAdd(serverChannelName, new ConcurrentQueue<System.Action>());
        }

        #endregion
    }
}
