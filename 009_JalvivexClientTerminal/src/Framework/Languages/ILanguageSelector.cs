/*
 * Language selection step that is also an ISplashInterruptor; ShowLanguageSelectorUI returns a
 * bool.
 */
using Jalvivex.ClientTerminal.Part.Splash;

namespace Jalvivex.ClientTerminal.Framework.Languages
{
    public interface ILanguageSelector : ISplashInterruptor
    {
        bool LanguageSelected { get; }
        bool ShowLanguageSelectorUI();
    }
}
