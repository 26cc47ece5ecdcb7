/*
 * Storage-side language settings, with a HasValue flag for each of the two inherited settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
    public interface ILanguageSelectorSettingsBackend : ILanguageSelectorSettings, ISettingsBackend, ISavable
    {
        bool LanguageSelectedHasValue { get; set; }
        bool LanguageHasValue { get; set; }
    }
}
