using System;

using Jalvivex.Common.Transport.Interface.Util;

namespace Jalvivex.Common.Transport.Interface
{
    /// <summary>
	/// Канал связи
	/// </summary>
	public interface IChannel : IDisposable, IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
    {
        /// <summary>
        /// Текущее состояние канала
        /// </summary>
		ChannelState State { get; }

        /// <summary>
        /// IP-адрес канала
        /// </summary>
        string Ip { get; }
        /// <summary>
        /// Порт канала
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Закрытие канала
        /// </summary>
        void Close();

        /// <summary>
        /// Queues raw bytes for sending. How an overflowing send queue is handled follows
        /// SendQueueOverflowBehavior, up to closing the socket. Use the qosId overload to tag a QoS
        /// class.
        /// </summary>
        void Send(byte[] msg);
        /// <summary>
        /// Отправить данные с указанным идентификатором QoS
        /// </summary>
		void Send(byte[] msg, string qosId);

        /// <summary>
        /// Срабатывает при получении данных
        /// </summary>
		event HandleChannelMessageDelegate MessageReceived;

        /// <summary>
        /// Запускается, когда состояние канала изменится
        /// </summary>
        event HandleChannelStateChangeDelegate StateChanged;

        /// <summary>
        /// Текущая длина очереди на получение информации
        /// </summary>
        int CurrentReceiveQueueLength { get; }
        /// <summary>
        /// Текущая длина очереди на отправку
        /// </summary>
        int CurrentSendQueueLength { get; }
        /// <summary>
        /// Текущий размер очереди приема
        /// </summary>
        long CurrentReceiveQueueSize { get; }

        /// <summary>
        /// Текущий размер очереди на отправку
        /// </summary>
        long CurrentSendQueueSize { get; }
        /// <summary>
		/// Пиковая длина очереди приема
		/// </summary>
		int PeakReceiveQueueLength { get; }
        /// <summary>
        /// Пиковая длина очереди отправки
        /// </summary>
        int PeakSendQueueLength { get; }

        /// <summary>
        /// Количество отправленных байтов
        /// </summary>
        long BytesSent { get; }
        /// <summary>
        /// Количество полученных байтов
        /// </summary>
        long BytesReceived { get; }

    }
}
