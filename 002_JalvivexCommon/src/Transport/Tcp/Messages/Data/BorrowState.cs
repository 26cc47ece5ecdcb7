namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    /// <summary>
	/// Состояние доступности бумаги для займа
	/// </summary>
	public enum BorrowState
    {
        /// <summary>
        /// Неизвестный
        /// </summary>
		Unknown,
        /// <summary>
        /// Easy to borrow
        /// </summary>
        ETB,
        /// <summary>
        /// Hard to borrow
        /// </summary>
        HTB,
    }
}
