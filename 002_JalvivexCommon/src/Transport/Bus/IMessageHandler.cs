using System.Collections.Generic;

namespace Jalvivex.Common.Transport.Bus
{
    /// <summary>
    /// Класс - хэндлер, которым можно подписаться на поство с шиной определенного типа.
    /// T - есть ссылка на тип
    /// </summary>
    public interface IMessageHandler<in T>
    {
        /// <summary>
        /// Обработка сообщения
        /// </summary>
       void Handle(T message, IDictionary<string, string[]> headers);
    }
}
