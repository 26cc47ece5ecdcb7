namespace Jalvivex.Common.Data
{
    /// <summary>
	/// Интерфейс, содержащий имя биржевого инструмента
	/// </summary>
	public interface ISymbolRelated
    {
        /// <summary>
        /// Имя биржевого инструмента
        /// </summary>
		string Symbol { get; set; }
    }
}
