/*
 * Frontend tab control settings holding a settable data grid settings frontend, mirroring the
 * backend's GridSettings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public interface IAlertsTabControlSettingsFrontend : ISettings, IAlertsTabControlSettings
    {
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
