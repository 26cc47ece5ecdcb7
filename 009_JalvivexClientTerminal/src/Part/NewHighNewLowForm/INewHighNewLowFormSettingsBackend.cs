/*
 * Backend form settings that nest the control's backend settings under ControlSettings, next to
 * the form-level values.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    public interface INewHighNewLowFormSettingsBackend : INewHighNewLowFormSettings, ISettingsBackend
    {
        INewHighNewLowControlSettingsBackend ControlSettings { get; set; }
    }
}
