using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    /// <summary>
    /// Front-end view of a linkable window's settings: window settings plus LinkId and LinkColor.
    /// </summary>
    public interface ILinkableWindowPresenterSettingsFrontend : ILinkableWindowPresenterSettings, IWindowPresenterSettingsFrontend
    {
    }
}
