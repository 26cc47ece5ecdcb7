/*
 * Frontend positions grid settings, which add ISettings and the grid settings in frontend form.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    public interface IPositionsControlSettingsFrontend : IPositionsControlSettings, ISettings
    {
        IDataGridSettingsFrontend GridSettings { get; set; }
    }
}
