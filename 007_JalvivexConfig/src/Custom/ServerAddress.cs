/*
 * A host and port pair whose TypeDescriptor conversion is delegated to ServerAddressConverter.
 */
using System.ComponentModel;

namespace Jalvivex.Config.Custom
{
    [TypeConverter(typeof(ServerAddressConverter))]
    public class ServerAddress
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
