using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.Common.Service.Orders
{
    /// <summary>
	/// Интерфейс, отвечающий за отправку ордеров
	/// </summary>
	public interface IOrdersSender
    {
        /// <summary>
        /// Отправить запросы на отмену заявок
        /// </summary>
		bool Send(params CancelOrder[] cancelOrders);

        /// <summary>
        /// Отправить заявку
        /// </summary>
        void Send(Order order);

        /// <summary>
        /// Отправить запрос на замену заявки
        /// </summary>
        void Send(ReplaceOrder order);
    }
}
