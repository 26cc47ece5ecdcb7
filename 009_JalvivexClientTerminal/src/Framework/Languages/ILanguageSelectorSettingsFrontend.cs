using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
    public interface ILanguageSelectorSettingsFrontend : ILanguageSelectorSettings, ISettings
    {
    }
}
