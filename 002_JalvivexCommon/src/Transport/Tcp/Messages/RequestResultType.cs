using System;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Перечисление типов результата запросов
    /// </summary>
    public enum RequestResultType
    {
        /// <summary>
        /// Неизвестный
        /// </summary>
		Undefined,
        /// <summary>
        /// Неудачный
        /// </summary>
        Failed,


        /// <summary>
        /// Время ожидания истекло
        /// </summary>
        [Obsolete("Use Failed instead + introduce specific field to the response if additional info is required")]
        TimedOut,
        /// <summary>
        /// Успешный
        /// </summary>
        Succeded,
        /// <summary>
        /// Ответа не будет
        /// </summary>
        [Obsolete("Use Failed instead + introduce specific field to the response if additional info is required")]
        WillNotRespond,
        /// <summary>
        /// Нет новых данных
        /// </summary>
        NoNewData,
    }
}
