/*
 * Language settings shared by frontend and backend: the chosen Language and whether one was
 * selected.
 */
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
    public interface ILanguageSelectorSettings
    {
        bool LanguageSelected { get; set; }
        Language Language { get; set; }
    }
}
