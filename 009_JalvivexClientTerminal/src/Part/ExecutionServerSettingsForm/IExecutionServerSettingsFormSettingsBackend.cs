/*
 * Backend form settings. They nest the control's backend display settings on top of the shared
 * form settings and the settings backend base.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
    public interface IExecutionServerSettingsFormSettingsBackend :
        IExecutionServerSettingsFormSettings, ISettingsBackend
    {
        IExecutionServerSettingsControlSettingsBackend DisplaySettings { get; set; }
    }
}
