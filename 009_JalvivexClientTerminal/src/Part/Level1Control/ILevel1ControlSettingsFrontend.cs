/*
 * Frontend form of the level 1 settings, which holds its grid settings as a frontend object.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Level1Control
{
    public interface ILevel1ControlSettingsFrontend : ILevel1ControlSettings, ISettings
    {
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
