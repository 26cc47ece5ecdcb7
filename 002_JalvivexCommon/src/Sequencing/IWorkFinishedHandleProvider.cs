using System.Threading;

namespace Jalvivex.Common.Sequencing
{
    /// <summary>
	/// Интерфейс, ожидающий успешного завершения всех последовательностей
	/// </summary>
	public interface IWorkFinishedHandleProvider
    {
        /// <summary>
        /// Описывает ожидание успешного завершения последовательности
        /// </summary>
		ManualResetEvent WorkFinishedEvent { get; }
    }
}
