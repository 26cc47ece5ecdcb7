/*
 * Contract for creating, destroying and clearing channels per server. It also exposes the
 * multiplexor type and accepts connection status changes by channel name.
 */
using Jalvivex.Common.Auth;

namespace Jalvivex.ClientApi.Auth
{
    public interface IMultiplexorChannelsManager
    {
        string CreateChannel(ReadOnlyServerInfo server);
        void Clear();
        void DestroyChannel(ReadOnlyServerInfo server);
        MultiplexorTypes MultiplexorType
        {
            get;
        }
        void OnStatusChanged(string channelName, ServerConnectionStatus newServerStatus);
    }
}
