/*
 * Backend form of the login settings, with a HasValue flag for each of its four values.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.LoginForm
{ 
    public interface ILoginSettingsBackend : ILoginSettings, ISettingsBackend
    {
        bool LastLoginHasValue { get; set; }
        bool HostHasValue { get; set; }
        bool PortHasValue { get; set; }
        bool SimulationHasValue { get; set; }
    }
}
