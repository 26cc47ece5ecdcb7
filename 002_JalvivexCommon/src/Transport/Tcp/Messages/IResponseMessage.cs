using System;

using Jalvivex.Common.Utils;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
	/// Интерфейс описывающий ответ
	/// </summary>
	public interface IResponseMessage
    {
        /// <summary>
        /// Ид запроса
        /// </summary>
		Guid RequestId { get; }
        /// <summary>
        /// Результат запроса
        /// </summary>
        RequestResultType ResultType { get; }
        /// <summary>
        /// Описание результата
        /// </summary>
        LocalizedString ResultDescription { get; }
    }
}
