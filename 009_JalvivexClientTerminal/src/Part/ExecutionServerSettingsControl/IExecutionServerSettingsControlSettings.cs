using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
    /// <summary>
    /// Display settings of the execution server settings control; it has none of its own yet.
    /// </summary>
    public interface IExecutionServerSettingsControlSettingsBackend : ISettingsBackend
    {
    }

    public interface IExecutionServerSettingsControlSettingsFrontend : ISettings
    {
    }
}
