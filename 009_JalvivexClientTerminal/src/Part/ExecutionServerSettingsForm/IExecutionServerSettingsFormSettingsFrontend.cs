/*
 * Frontend form settings. They use the same DisplaySettings slot as the backend, typed here as the
 * control's frontend settings, built on window presenter settings.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
    public interface IExecutionServerSettingsFormSettingsFrontend :
        IExecutionServerSettingsFormSettings, IWindowPresenterSettingsFrontend
    {
        IExecutionServerSettingsControlSettingsFrontend DisplaySettings { get; set; }
    }
}
