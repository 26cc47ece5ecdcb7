namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    /// <summary>
	/// Уровни рыночных данных
	/// </summary>
	public enum DataTypes
    {
        /// <summary>
        /// Данные первого уровня
        /// </summary>
		L1 = 0,
        /// <summary>
        /// Данные второго уровня
        /// </summary>
        L2 = 1,
        Prints = 2,
        Bars = 3
    };
}
