using Jalvivex.Common.Transport.Bus;

namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Интерфейс, который представляет привязку к трейдеру. Имеет физический идентификатор трейдера
    /// </summary>
	public interface ITraderRelated
    {
        /// <summary>
        /// Айдишник трейдера
        /// </summary>
		string TraderId { get; }
    }
}
