/*
 * Backend form of the level 1 settings. Each of its three values gets a HasValue flag, and the
 * grid settings are held as a backend object with no flag of their own.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Level1Control
{
    public interface ILevel1ControlSettingsBackend : ILevel1ControlSettings, ISettingsBackend
    {
        bool SizeUnitsHasValue { get; set; }
        bool ShowFractionalLotsHasValue { get; set; }
        bool ShowLotPriceHasValue { get; set; }
        IDataGridSettingsBackend GridSettings { get; set; }
    }
}
