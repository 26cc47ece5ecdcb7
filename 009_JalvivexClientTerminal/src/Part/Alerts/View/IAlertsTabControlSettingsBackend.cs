/*
 * Backend tab control settings that nest a data grid settings backend, mirroring the frontend's
 * nested grid settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public interface IAlertsTabControlSettingsBackend : ISettingsBackend, IAlertsTabControlSettings
    {
        IDataGridSettingsBackend GridSettings { get; set; }
    }
}
