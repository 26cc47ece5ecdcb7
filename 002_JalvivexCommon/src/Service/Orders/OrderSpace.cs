namespace Jalvivex.Common.Service.Orders
{
    /// <summary>
	/// Перечисление рабочих пространств ордеров
	/// </summary>
	public enum OrderSpace
    {
        /// <summary>
        /// Рабочие пространства не заданы
        /// </summary>
		None,
        /// <summary>
        /// Рабочее пространство трейдера
        /// </summary>
        Trader,
        /// <summary>
        /// Рабочее пространство менеджера
        /// </summary>
        Manager,
        /// <summary>
        /// Рабочее пространство автокавера
        /// </summary>
        Autocover,
        /// <summary>
        /// Рабочее пространство шивы
        /// </summary>
        Shiva,
        /// <summary>
        /// Рабочее пространство веба
        /// </summary>
        Web
    }
}
