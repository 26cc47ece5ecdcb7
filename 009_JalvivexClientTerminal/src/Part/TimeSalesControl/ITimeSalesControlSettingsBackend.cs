/*
 * Storage-side form of the time and sales settings. Each of the nineteen settings has a matching
 * HasValue flag, and GridSettings holds the grid's backend settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlSettingsBackend : ITimeSalesControlSettings, ISettingsBackend, ISavable {
    /// <summary>
    /// When adding a setting to ITimeSalesControlSettings, add its HasValue flag here as well, so
    /// that every setting keeps a flag.
    /// </summary>
    bool DefaultPrintBackgroundHasValue { get; set; }
    bool DefaultBidAskBackgroundHasValue { get; set; }
    bool IncreasingBidForegroundHasValue { get; set; }
    bool IncreasingAskForegroundHasValue { get; set; }
    bool DecreasingBidForegroundHasValue { get; set; }
    bool DecreasingAskForegroundHasValue { get; set; }
    bool FlatBidAskForegroundHasValue { get; set; }
    bool PrintAtNewLowBackgroundHasValue { get; set; }
    bool PrintAtNewHighBackgroundHasValue { get; set; }
    bool PrintAtBestAskForegroundHasValue { get; set; }
    bool PrintAtBestBidForegroundHasValue { get; set; }
    bool PrintInSpreadForegroundHasValue { get; set; }
    bool PrintAboveBestAskForegroundHasValue { get; set; }
    bool PrintBelowBestBidForegroundHasValue { get; set; }
    bool FontHasValue { get; set; }
    /// <summary>
    /// The nested grid settings sit among the flags but have no HasValue flag of their own.
    /// </summary>
    IDataGridSettingsBackend GridSettings { get; set; }
    bool PrintSizeUnitsHasValue { get; set; }
    bool BaqSizeUnitsHasValue { get; set; }
    bool ShowFractionalLotsHasValue { get; set; }
    bool ShowLotPriceHasValue { get; set; }
  }
}
