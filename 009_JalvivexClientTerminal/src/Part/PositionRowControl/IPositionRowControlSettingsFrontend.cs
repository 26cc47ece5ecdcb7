/*
 * Frontend position row settings, which add ISettings and the grid settings in frontend form.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
    public interface IPositionRowControlSettingsFrontend : IPositionRowControlSettings, ISettings
    {
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
