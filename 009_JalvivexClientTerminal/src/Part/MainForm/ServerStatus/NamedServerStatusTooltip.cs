/*
 * Formats a server name and its connection status as one tooltip line, taking the status text from
 * ServerStatusTooltip.GetStatusString.
 */
namespace Jalvivex.ClientTerminal.Part.MainForm.ServerStatus
{
    using Jalvivex.Common.Auth;

    internal class NamedServerStatusTooltip
    {
        private readonly string name;
        private readonly ServerConnectionStatus connectionStatus;

        public NamedServerStatusTooltip(string name, ServerConnectionStatus connectionStatus)
        {
            this.name = name;
            this.connectionStatus = connectionStatus;
        }

        public override string ToString()
        {
            // For example, the name "srv1" gives "srv1: " followed by the status's display name.
            return this.name + ": " + ServerStatusTooltip.GetStatusString(this.connectionStatus);
        }
    }
}
