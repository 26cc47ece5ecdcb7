/*
 * Storage-side total position row settings: the grid's backend settings plus a HasValue flag for
 * SizeUnits.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl {
  public interface ITotalPositionRowControlSettingsBackend : ITotalPositionRowControlSettings, ISettingsBackend, ISavable {
    IDataGridSettingsBackend GridSettings { get; set; }
    bool SizeUnitsHasValue { get; set; }
  }
}
