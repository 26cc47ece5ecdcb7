using System;
using System.Threading;
using System.Threading.Tasks;

using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.Common.Service
{
    /// <summary>
    /// Интерфейс отправки и получения запросов
    /// </summary>
	public interface IRequestResponseSenderService
    {
        /// <summary>
        /// Отправить асинхронный запрос
        /// </summary>
        void SendAsyncRequest<TRequest, TResponse>(
            TRequest request,
            string channel,
            RequestResponseSenderServiceCallback<TRequest, TResponse> callback)
            where TRequest : class, IRequestMessage
            where TResponse : IResponseMessage;

        /// <summary>
        /// Отправить асинхронный запрос
        /// </summary>
        void SendAsyncRequest<TRequest, TResponse>(
            TRequest request,
            string channel,
            RequestResponseSenderServiceCallbackWithTimout<TRequest, TResponse> callback,
            TimeSpan timeout)
            where TRequest : class, IRequestMessage
            where TResponse : IResponseMessage;

        /// <summary>
        /// Отправить асинхронный запрос
        /// </summary>
        void SendAsyncRequest<TRequest, TResponse>(
            TRequest request,
            string channel,
            RequestResponseSenderServiceCallbackWithTimout<TRequest, TResponse> callback,
            CancellationToken cancellationToken)
            where TRequest : class, IRequestMessage
            where TResponse : IResponseMessage;

        /// <summary>
        /// Отправить межсерверный запрос
        /// </summary>
        Task<TResponse> SendAsyncRequest<TRequest, TResponse>(
            TRequest request,
            string channel)
            where TRequest : class, IRequestMessage
            where TResponse : IResponseMessage;

        /// <summary>
        /// Отправить межсерверный запрос
        /// </summary>
        Task<TResponse> SendAsyncRequest<TRequest, TResponse>(
            TRequest request,
            string channel,
            TimeSpan timeout)
            where TRequest : class, IRequestMessage
            where TResponse : IResponseMessage;
    }

    /// <summary>
    /// Интерфейс получения ответов
    /// </summary>
    public interface IResponseService
    {
        /// <summary>
        /// Получить ответ на запрос
        /// </summary>
        Task<IResponseMessage> GetResponseHandle(Guid requestId);

        /// <summary>
        /// Получить ответ на запрос
        /// </summary>
        Task<IResponseMessage> GetResponseHandle(Guid requestId, TimeSpan timeout);

        /// <summary>
        /// Получить ответ на запрос
        /// </summary>
        Task<IResponseMessage> GetResponseHandle(Guid requestId, int timeout);

        /// <summary>
        /// Получить ответ на запрос
        /// </summary>
        Task<IResponseMessage> GetResponseHandle(Guid requestId, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Делегат взаимодействия с таймаутом
    /// </summary>
    public delegate void RequestResponseSenderServiceCallbackWithTimout<TRequest, TResponse>(
        TRequest request,
        TResponse response)
        where TRequest : class, IRequestMessage
        where TResponse : IResponseMessage;

    /// <summary>
    /// Делегат обратного вызова при получении ответа на запрос
    /// </summary>
    public delegate void RequestResponseSenderServiceCallback<TRequest, TResponse>(
        TRequest request,
        TResponse response)
        where TRequest : class, IRequestMessage
        where TResponse : IResponseMessage;
}
