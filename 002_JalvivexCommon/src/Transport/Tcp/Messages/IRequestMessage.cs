using System;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
	/// Интерфейс, описывающий запросы
	/// </summary>
	public interface IRequestMessage
    {
        /// <summary>
        /// Ид запроса
        /// </summary>
		Guid RequestId { get; }
    }
}
