/*
 * Builds an execution server tooltip line from the server login and status, followed by the given
 * market names in parentheses.
 */
using System.Collections.Generic;

using Jalvivex.ClientApi.Auth;

namespace Jalvivex.ClientTerminal.Part.MainForm.ServerStatus
{
    /// <summary>
    /// Execution server status tooltip.
    /// </summary>
    internal class ExecutionServerStatusTooltip : NamedServerStatusTooltip
    {
        private readonly IEnumerable<string> markets;

        public ExecutionServerStatusTooltip(ServerStatusInfo serverStatusInfo, IEnumerable<string> markets)
            : base(serverStatusInfo.ServerLogin, serverStatusInfo.Status)
        {
            this.markets = markets;
        }

        public override string ToString()
        {
            // string.Join throws on a null markets sequence; an empty one leaves empty
            // parentheses.
            return base.ToString() + " (" + string.Join(", ", this.markets) + ")";
        }
    }
}
