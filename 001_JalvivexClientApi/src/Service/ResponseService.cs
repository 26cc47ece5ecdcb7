/*
 * The constructor subscribes to every bus message and Dispose unsubscribes. Each request id maps
 * to one pending completion source: Handle completes and removes it when a matching response
 * arrives, and a cancellation removes it and completes it with null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Service
{
    /// <summary>
    /// Hands every response that comes over the bus to whoever waits for its request id. A wait
    /// that times out or is cancelled ends with null.
    /// </summary>
    public class ResponseService : IResponseService, IMessageHandler<object>, IDisposable
    {
        private readonly IBus bus;
        private readonly ConcurrentDictionary<Guid, TaskCompletionSource<IResponseMessage>> waiting =
            new ConcurrentDictionary<Guid, TaskCompletionSource<IResponseMessage>>();

        public ResponseService(IBus bus)
        {
            this.bus = bus;
            bus.Subscribe<object>(this);
        }

        public void Dispose()
        {
            bus.Unsubscribe<object>(this);
        }

        public void Handle(object message, IDictionary<string, string[]> headers)
        {
            // Non-responses and responses nobody waits for are dropped, so a response arriving
            // before its handle is taken is lost.
            if (message is IResponseMessage response && waiting.TryRemove(response.RequestId, out var source))
            {
                source.TrySetResult(response);
            }
        }

        /// <summary>
        /// Waits without a time limit.
        /// </summary>
        public Task<IResponseMessage> GetResponseHandle(Guid requestId)
        {
            return GetResponseHandle(requestId, CancellationToken.None);
        }

        public Task<IResponseMessage> GetResponseHandle(Guid requestId, TimeSpan timeout)
        {
            var timeoutSource = new CancellationTokenSource(timeout);
            var handle = GetResponseHandle(requestId, timeoutSource.Token);
            // The token source is disposed once the handle completes, whether by response or by
            // timeout.
            handle.ContinueWith(_ => timeoutSource.Dispose());
            return handle;
        }

        public Task<IResponseMessage> GetResponseHandle(Guid requestId, int timeout)
        {
            // The int is milliseconds: 5000 waits five seconds.
            return GetResponseHandle(requestId, TimeSpan.FromMilliseconds(timeout));
        }

        public Task<IResponseMessage> GetResponseHandle(Guid requestId, CancellationToken cancellationToken)
        {
            // Waits for one id share one source, so with timeouts of 1 and 10 seconds the first to
            // expire ends both with null. Continuations run asynchronously, not on the thread
            // calling Handle.
            var source = waiting.GetOrAdd(requestId, _ => new TaskCompletionSource<IResponseMessage>(TaskCreationOptions.RunContinuationsAsynchronously));
            cancellationToken.Register(() =>
            {
                // Removes the entry only if it still holds this source, so a newer source for the
                // same id is left alone.
                if (waiting.TryRemove(new KeyValuePair<Guid, TaskCompletionSource<IResponseMessage>>(requestId, source)))
                {
                    source.TrySetResult(null);
                }
            });
            return source.Task;
        }
    }
}
