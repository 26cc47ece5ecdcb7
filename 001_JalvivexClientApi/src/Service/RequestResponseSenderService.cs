/*
 * Every overload first asks the response service for a handle keyed by the request's id, then Send
 * puts the request on the bus and turns the handle's result into TResponse. The callback overloads
 * run the callback in a continuation and return at once; the others hand back the task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalvivex.Common.Service;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Service
{
    /// <summary>
    /// Sends a request to a channel and hands back its response. Without a time limit the callback
    /// runs only when the response comes; with one, a late response gives the callback null.
    /// </summary>
    public class RequestResponseSenderService : IRequestResponseSenderService
    {
        private readonly IBus bus;
        private readonly IResponseService responseService;

        public RequestResponseSenderService(IBus bus, IResponseService responseService)
        {
            this.bus = bus;
            this.responseService = responseService;
        }

        public void SendAsyncRequest<TRequest, TResponse>(TRequest request, string channel,
            RequestResponseSenderServiceCallback<TRequest, TResponse> callback)
            where TRequest : class, IRequestMessage where TResponse : IResponseMessage
        {
            // The continuation's task is dropped, so the caller is never told of an exception
            // thrown by the callback.
            Send<TRequest, TResponse>(request, channel, responseService.GetResponseHandle(request.RequestId))
                .ContinueWith(response => callback(request, response.Result));
        }

        public void SendAsyncRequest<TRequest, TResponse>(TRequest request, string channel,
            RequestResponseSenderServiceCallbackWithTimout<TRequest, TResponse> callback, TimeSpan timeout)
            where TRequest : class, IRequestMessage where TResponse : IResponseMessage
        {
            // With ResponseService, the time limit starts when the handle is taken, just before
            // the request is sent.
            Send<TRequest, TResponse>(request, channel, responseService.GetResponseHandle(request.RequestId, timeout))
                .ContinueWith(response => callback(request, response.Result));
        }

        public void SendAsyncRequest<TRequest, TResponse>(TRequest request, string channel,
            RequestResponseSenderServiceCallbackWithTimout<TRequest, TResponse> callback, CancellationToken cancellationToken)
            where TRequest : class, IRequestMessage where TResponse : IResponseMessage
        {
            // With ResponseService, cancelling the token before a response comes ends the handle
            // with null, which the callback receives.
            Send<TRequest, TResponse>(request, channel, responseService.GetResponseHandle(request.RequestId, cancellationToken))
                .ContinueWith(response => callback(request, response.Result));
        }

        public Task<TResponse> SendAsyncRequest<TRequest, TResponse>(TRequest request, string channel)
            where TRequest : class, IRequestMessage where TResponse : IResponseMessage
        {
            // No time limit: if no response with this id arrives, the task stays incomplete.
            return Send<TRequest, TResponse>(request, channel, responseService.GetResponseHandle(request.RequestId));
        }

        public Task<TResponse> SendAsyncRequest<TRequest, TResponse>(TRequest request, string channel, TimeSpan timeout)
            where TRequest : class, IRequestMessage where TResponse : IResponseMessage
        {
            return Send<TRequest, TResponse>(request, channel, responseService.GetResponseHandle(request.RequestId, timeout));
        }

        /// <summary>
        /// The handle is taken before the request goes out, so a quick response is not missed.
        /// </summary>
        private Task<TResponse> Send<TRequest, TResponse>(TRequest request, string channel, Task<IResponseMessage> handle)
            where TRequest : class, IRequestMessage where TResponse : IResponseMessage
        {
            bus.SendTo(request, channel);
            // A response of another type, or the null a timeout or cancellation gives, becomes
            // default: null when TResponse is a class, a zeroed value when it is a struct. Reading
            // Result does not block here, as the continuation runs after the handle has completed.
            return handle.ContinueWith(response => response.Result is TResponse typed ? typed : default);
        }
    }
}
