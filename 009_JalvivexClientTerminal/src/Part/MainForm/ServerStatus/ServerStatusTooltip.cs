/*
 * Formats a tooltip line from a display name, optional server address info and a connection
 * status. Its static GetStatusString also supplies the status text for the named tooltip classes.
 */
namespace Jalvivex.ClientTerminal.Part.MainForm.ServerStatus
{
    using System.Globalization;

    using Jalvivex.Common.Auth;
    using Jalvivex.ClientApi.Auth;
    using Jalvivex.ClientTerminal.Framework;

    /// <summary>
    /// Server status tooltip.
    /// </summary>
    internal class ServerStatusTooltip
    {
        private readonly string displayName;

        private readonly ReadOnlyServerInfo info;

        private readonly ServerConnectionStatus connectionStatus;

        public ServerStatusTooltip(string displayName, ReadOnlyServerInfo info, ServerConnectionStatus connectionStatus)
        {
            this.displayName = displayName;
            this.info = info;
            this.connectionStatus = connectionStatus;
        }

        public static string GetStatusString(ServerConnectionStatus status)
        {
            // The text is the enum value's display name, taken from DisplayNameHelper.
            return DisplayNameHelper.GetEnumValueDisplayName(status);
        }

        private static string GetNameWithAddress(string displayName, ReadOnlyServerInfo info)
        {
            if (info != null)
            {
                // Invariant culture keeps the output independent of the user's locale: name
                // "Data", address "host1" and port 5000 give "Data@host1:5000".
                return string.Format(CultureInfo.InvariantCulture, "{0}@{1}:{2}", displayName, info.Address, info.Port);
            }
            // Without server info, only the display name is shown before the status.
            return displayName;
        }

        public override string ToString()
        {
            return GetNameWithAddress(this.displayName, this.info) + ": " + GetStatusString(this.connectionStatus);
        }
    }
}
