using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus
{
    /// <summary>
    /// Lightweight handler: a plain delegate that takes the message and its bus headers, used where
    /// a full IMessageHandler object is not needed.
    /// </summary>
    public delegate void BusMessageHandler<in TMessage>(
        TMessage message,
        IDictionary<string, string[]> headers);

    /// <summary>
    /// Основной объект взаимодействия с шиной
    /// </summary>
    public interface IBus
    {
        /// <summary>
		/// Публикует в шину новое сообщение только на один конкретный адрес
		/// </summary>
		void SendTo<T>(T message, string channelName) where T : class;
        /// <summary>
		/// Публикует в шину новое объектное сообщение только на один конкретный адрес
		/// </summary>
		void SendObjectTo(object message, string channelName);

        /// <summary>
        /// Публикует в шину новое сообщение только на несколько конкретных адресов
        /// </summary>
		void SendToMultiple<T>(T message, string[] names) where T : class;

        /// <summary>
        /// Публикует в шину новое сообщение только на адреса, соответствующие шаблону с wildcard
        /// </summary>
		void SendToMultiple<T>(T message, string namePattern) where T : class;

        /// <summary>
        /// Публикует объект в шину. Тип объекта при этом никак не влияет на дальнейший процесс доставки сообщения,
        /// только на каналы, к которым подписываются ХЭНДЛЕРЫ, получающие это сообщение
        /// </summary>
        void Send<T>(T message, IDictionary<string, string[]> headers) where T : class;

        /// <summary>
		/// Публикует объект в шину. Тип объекта при этом никак не влияет на дальнейший процесс доставки сообщения,
		/// только на каналы, к которым подписываются ХЭНДЛЕРЫ, получающие это сообщение
		/// </summary>
		void SendObject(object message, IDictionary<string, string[]> headers);

        /// <summary>
        /// Устанавливает хэндлер на все сообщения определенного типа
        /// </summary>
        void Subscribe<T>(IMessageHandler<T> handler) where T : class;
        /// <summary>
        /// Снимает хэндлер со всех сообщений определенного типа
        /// </summary>
        bool Unsubscribe<T>(IMessageHandler<T> handler) where T : class;

        /// <summary>
        /// Устанавливает хэндлер на сообщения определенного типа, удовлетворяющие предикату
        /// </summary>
        void Subscribe<T>(IMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class;
        /// <summary>
        /// Снимает хэндлер с сообщений определенного типа, удовлетворяющих предикату
        /// </summary>
		bool Unsubscribe<T>(IMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class;

        /// <summary>
        /// Устанавливает лайт-хэндлер на все сообщения определенного типа
        /// </summary>
        void Subscribe<T>(BusMessageHandler<T> handler) where T : class;
        /// <summary>
        /// Снимает лайт-хэндлер со всех сообщений определенного типа
        /// </summary>
        bool Unsubscribe<T>(BusMessageHandler<T> handler) where T : class;

        /// <summary>
        /// Устанавливает лайт-хэндлер на сообщения определенного типа, удовлетворяющие предикату
        /// </summary>
        void Subscribe<T>(BusMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class;
        /// <summary>
        /// Снимает лайт-хэндлер с сообщений определенного типа, удовлетворяющих предикату
        /// </summary>
		bool Unsubscribe<T>(BusMessageHandler<T> handler, Predicate<IDictionary<string, string[]>> predicate) where T : class;
    }

    /// <summary>
    /// Internal handler that takes the message as an untyped object, so the bus can dispatch
    /// without knowing the generic type.
    /// </summary>
    internal interface IBusSuperHandler
    {
        /// <summary>
        /// Returns whether the message was handled, so the bus can tell if any subscriber took it.
        /// </summary>
        bool HandleMessageObject(object message, IDictionary<string, string[]> headers);
    }

    /// <summary>
    /// Internal handler variant; each handler may set anyoneHandled through the ref flag, so one
    /// flag can collect the result across several handlers in a single dispatch.
    /// </summary>
    internal delegate void BusMessageHandlerEx<in TMessage>(
        TMessage message,
        IDictionary<string, string[]> headers,
        ref bool anyoneHandled);
}
