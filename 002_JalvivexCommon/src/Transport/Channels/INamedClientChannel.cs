using System;

using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;

namespace Jalvivex.Common.Transport.Channels
{
    /// <summary>
    /// Клиентский канал
    /// </summary>
    public interface INamedClientChannel : IChannel, IDisposable,
        IReceiveQueueSettingsProvider, ISendQueueSettingsProvider
    {
        /// <summary>
        /// Наименование канала
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Признак использования порядка байтов big endian
        /// </summary>
        bool UseBigEndian { get; }

        /// <summary>
        /// Raised with the channel and the raw received bytes, so handlers can tell which named
        /// channel the data came from.
        /// </summary>
        event HandleNamedChannelMessageDelegate MessageReceivedNamed;
        /// <summary>
        /// Raised with the channel and its previous and current ChannelState.
        /// </summary>
        event HandleNamedChannelStateChangeDelegate StateChangedNamed;
        /// <summary>
        /// Raised when Name changes, with the old and new names. Anything keyed by channel name
        /// must be updated here.
        /// </summary>
        event ConnectionNameChangedDelegate NameChanged;
    }

    /// <summary>
    /// Именованный не расширяемый канал
    /// </summary>
    public interface INamedStandaloneChannel : INamedClientChannel, IStandaloneChannel
    {
        /// <summary>
        /// Устанавливает использование порядка байтов big endian
        /// </summary>
        void SetUseBigEndian(bool useBigEndian);
    }

    /// <summary>
    /// Gives the old and new names so indexes keyed by name can move the entry.
    /// </summary>
    public delegate void ConnectionNameChangedDelegate(
        INamedClientChannel sender, string oldName, string newName);

    /// <summary>
    /// The message arrives as a raw byte array; deserialization is left to the handler.
    /// </summary>
    public delegate void HandleNamedChannelMessageDelegate(INamedClientChannel channel, byte[] message);
    /// <summary>
    /// Gives both states so a handler can detect a specific transition.
    /// </summary>
    public delegate void HandleNamedChannelStateChangeDelegate(
        INamedClientChannel channel, ChannelState prevState, ChannelState curState);
}
