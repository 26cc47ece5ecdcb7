using Jalvivex.Config.Reader.Impl.Inpc;
using Newtonsoft.Json;
using System;
namespace Jalvivex.Config.Reader.Feed
{
    /// <summary>
    /// Интерфейс констант подключения к потоку данных
    /// </summary>
    public interface ICustomFeedConfig: INotifyPropertyChangingEx
    {
        /// <summary>
        /// Must return an independent copy of the config.
        /// </summary>
        ICustomFeedConfig HardCopy();

        /// <summary>
        /// Excluded from JSON so serialized configs carry only data.
        /// </summary>
        [JsonIgnore]
        Type ShellType { get; }
    }
}
