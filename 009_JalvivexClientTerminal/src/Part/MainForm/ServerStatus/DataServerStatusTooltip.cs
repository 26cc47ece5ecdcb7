/*
 * Builds a data server tooltip line: the base class supplies the server login and status, and the
 * server's capabilities are appended in parentheses.
 */
namespace Jalvivex.ClientTerminal.Part.MainForm.ServerStatus
{
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.Common.Utils.Extensions;

    /// <summary>
    /// Data server status tooltip.
    /// </summary>
    internal class DataServerStatusTooltip : NamedServerStatusTooltip
    {
        private readonly ServerStatusInfo serverStatusInfo;

        public DataServerStatusTooltip(ServerStatusInfo serverStatusInfo)
            : base(serverStatusInfo.ServerLogin, serverStatusInfo.Status)
        {
            this.serverStatusInfo = serverStatusInfo;
        }

        public override string ToString()
        {
            // For example, capabilities A and B give "login: status (A, B)", joined with SafeJoin.
            return base.ToString() + " (" + serverStatusInfo.Capabilities.SafeJoin(", ") + ")";
        }

    }
}
