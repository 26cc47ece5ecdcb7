/*
 * Window that is settings-aware, managed and linkable, and can return its current link. The
 * generic form also ties the window to a settings type that must implement ISettings.
 */
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    public interface ILinkableWindow : ISettingsAwareWindow, IManagedPresenter, ILinkablePresenter
    {
        LinkInfo GetLink();
    }

    public interface ILinkableWindow<TSettings> : ILinkableWindow, ISettingsAwareWindow<TSettings> where TSettings : ISettings
    {
    }
}
