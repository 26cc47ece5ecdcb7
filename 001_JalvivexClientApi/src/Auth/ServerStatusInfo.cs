/*
 * Server description built from a ReadOnlyServerInfo through the base constructor, plus a
 * connection status that cannot change after construction.
 */
using Jalvivex.Common.Auth;

namespace Jalvivex.ClientApi.Auth
{
    public class ServerStatusInfo : ReadOnlyServerInfo
    {
        private readonly ServerConnectionStatus status;

        public ServerStatusInfo(ReadOnlyServerInfo readOnlyServerInfo, ServerConnectionStatus status)
            : base(readOnlyServerInfo)
        {
            this.status = status;
        }

        public ServerConnectionStatus Status
        {
            get { return status; }
        }
    }
}
