/*
 * Frontend form settings: the shared form values plus ISettings and linkable window presenter
 * settings, with the control's frontend settings nested as ControlSettings.
 */
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    public interface INewHighNewLowFormSettingsFrontend : INewHighNewLowFormSettings, ISettings, ILinkableWindowPresenterSettingsFrontend
    {
        INewHighNewLowControlSettingsFrontend ControlSettings { get; set; }
    }
}
