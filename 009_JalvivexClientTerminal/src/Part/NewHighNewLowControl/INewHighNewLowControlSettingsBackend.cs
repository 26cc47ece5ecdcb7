/*
 * Backend side of the new high / new low control settings. Each of the nine base values has a bool
 * HasValue twin with the same name stem, so adding a setting means adding both. Grid layout
 * settings nest as a backend object and carry no flag.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public interface INewHighNewLowControlSettingsBackend : INewHighNewLowControlSettings, ISettingsBackend
    {
        IDataGridSettingsBackend GridSettings { get; set; }
        bool FontHasValue { get; set; }
        bool AverageVolumeFromHasValue { get; set; }
        bool AverageVolumeToHasValue { get; set; }
        bool PriceFromHasValue { get; set; }
        bool PriceToHasValue { get; set; }
        bool TodayVolatilityFromHasValue { get; set; }
        bool TodayVolatilityToHasValue { get; set; }
        bool TodayVolumeFromHasValue { get; set; }
        bool TodayVolumeToHasValue { get; set; }
    }
}
