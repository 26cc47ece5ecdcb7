namespace Jalvivex.Common.Service
{
    /// <summary>
    /// Интерфейс, содержащий информацию о Grpc-потоке
    /// </summary>
    public interface IGrpcStreamInfo
    {
        /// <summary>
        /// Проверка, подключен ли Grpc
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// Имя
        /// </summary>
        string Name { get; }
    }
}
