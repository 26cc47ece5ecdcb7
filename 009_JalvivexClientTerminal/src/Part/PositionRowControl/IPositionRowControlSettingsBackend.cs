/*
 * Backend position row settings. Each of the three base values gets a HasValue flag, and grid
 * settings nest as a backend object.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
    public interface IPositionRowControlSettingsBackend : IPositionRowControlSettings, ISettingsBackend
    {
        IDataGridSettingsBackend GridSettings { get; set; }
        bool SizeUnitsHasValue { get; set; }
        bool ShowFractionalLotsHasValue { get; set; }
        bool ShowLotPriceHasValue { get; set; }
    }
}
