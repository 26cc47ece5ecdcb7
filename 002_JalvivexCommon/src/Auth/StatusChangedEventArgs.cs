using System;

using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.Common.Auth
{
    /// <summary>
	/// Класс - контейнер для содержания переданных со события об изменении статуса соединения с севрвером данных полезной нагрузки.
	/// В классе содержится вся необходимая информация о соединении
	/// </summary>
	public class StatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Поле, содержащее предыдущий статус соединения с сервером
        /// </summary>
		private readonly ServerConnectionStatus oldStatus;

        /// <summary>
        /// Поле, содержащее новый текущий статус соединения
        /// </summary>
        private readonly ServerConnectionStatus newStatus;

        /// <summary>
        /// Поле, содержащее имя "канала", через который идет соединение
        /// </summary>
		private readonly string channelName;

        /// <summary>
        /// Поле, содержащее сообщение об отказе, если оно имеет место
        /// </summary>
		private readonly ConnectionReject rejectMessage;

        /// <summary>
        /// Инициирует новый объект для обработки события об изменении статуса соединения с севрвером данных полезной нагрузки
        /// </summary>
        /// <param name="oldStatus">Предыдущий статус соединения</param>
        /// <param name="newStatus">Новый статус соединения</param>
        /// <param name="channelName">Имя "канала", через который идет соединение</param>
        public StatusChangedEventArgs(ServerConnectionStatus oldStatus, ServerConnectionStatus newStatus, string channelName)
        {
            // Sets both statuses and the channel name, and leaves the reject message null, so a
            // null RejectMessage marks a change that came without a server refusal.
            this.oldStatus = oldStatus;
            this.newStatus = newStatus;
            this.channelName = channelName;
            rejectMessage = null;
        }

        /// <summary>
        /// Инициирует новый объект для обработки события об изменении статуса соединения с севрвером данных полезной нагрузки,
        /// если оно было по тем или иным причинам прервано
        /// </summary>
        /// <param name="oldStatus">Предыдущий статус соединения</param>
        /// <param name="rejectMessage">Сообщение от сервера о том, почему соединение было прервано</param>
        /// <param name="channelName">Имя "канала", через который идет соединение</param>
        public StatusChangedEventArgs(ServerConnectionStatus oldStatus, ConnectionReject rejectMessage, string channelName)
        {
            // This overload always reports Rejected as the new status, so callers cannot pair a
            // reject message with any other status.
            this.oldStatus = oldStatus;
            // NewStatus is fixed here instead of taken from the caller, so RejectMessage is set
            // whenever NewStatus came from this constructor.
            newStatus = ServerConnectionStatus.Rejected;
            this.channelName = channelName;
            this.rejectMessage = rejectMessage;
        }

        /// <summary>
        /// Предыдущий статус соединения с сервером
        /// </summary>
        public ServerConnectionStatus OldStatus => oldStatus;

        /// <summary>
        /// Новый текущий статус соединения
        /// </summary>
        public ServerConnectionStatus NewStatus => newStatus;

        /// <summary>
        /// Сообщение от сервера о том, почему соединение было прервано
        /// </summary>
        public ConnectionReject RejectMessage => rejectMessage;

        /// <summary>
        /// Имя "канала", через который идет соединение
        /// </summary>
        public string ChannelName => channelName;

    }
}
