/*
 * Handler signatures through which IChannelManager and IChannel events report state changes, newly
 * opened channels and received messages.
 */
namespace Jalvivex.Common.Transport.Interface
{
    /// <summary>
    /// Arguments run previous state first, then current.
    /// </summary>
    public delegate void HandleChannelManagerStateChangeDelegate(
        IChannelManager channelManager, ChannelManagerState prevState, ChannelManagerState curState);
    public delegate void HandleNewChannelOpeningDelegate(IChannelManager channelManager, IChannel newChannel);
    public delegate void HandleChannelMessageDelegate(IChannel channel, byte[] message);
    public delegate void HandleChannelStateChangeDelegate(
        IChannel channel, ChannelState prevState, ChannelState curState);
}
