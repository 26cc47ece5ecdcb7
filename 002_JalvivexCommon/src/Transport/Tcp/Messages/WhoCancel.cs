using System;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Инициатор отмены ордера
    /// </summary>
    public enum WhoCancel
    {
        /// <summary>
        /// Неизвестный
        /// </summary>
		[Obsolete("Use User instead")]
        Unknown,

        /// <summary>
        /// Трейдер
        /// </summary>
        User,

        /// <summary>
        /// Менеджер
        /// </summary>
        Manager,

        /// <summary>
        /// Система
        /// </summary>
        System,

        /// <summary>
        /// Сервис OCO
        /// </summary>
        OcoService = 5
    }
}
