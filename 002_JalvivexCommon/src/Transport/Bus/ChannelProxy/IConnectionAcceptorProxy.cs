namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
    /// <summary>
    /// Регистрация прокси соединений
    /// </summary>
	public interface IConnectionAcceptorProxy
    {
        /// <summary>
        /// Регистрирует тип T
        /// </summary>
        IConnectionAcceptorProxy Register<T>() where T : class;
    }
}
