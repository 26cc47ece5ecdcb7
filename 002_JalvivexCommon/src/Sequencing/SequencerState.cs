namespace Jalvivex.Common.Sequencing
{
    /// <summary>
	/// Перечисление статуса последовательности
	/// </summary>
	public enum SequencerState
    {
        /// <summary>
        /// Еще не запущена
        /// </summary>
        NotStarted,
        /// <summary>
        /// В ожидании
        /// </summary>
        Waiting,
        /// <summary>
        /// В процессе выполнения
        /// </summary>
        Executing,
        /// <summary>
        /// Завершена
        /// </summary>
        Completed,
        /// <summary>
        /// С ошибкой
        /// </summary>
        Failed
    }
}
