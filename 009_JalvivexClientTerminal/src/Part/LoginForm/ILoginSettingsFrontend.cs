/*
 * Login settings as the form reads them, together with the ISettings members.
 */
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.LoginForm
{
    public interface ILoginSettingsFrontend : ILoginSettings, ISettings
    {
    }
}
