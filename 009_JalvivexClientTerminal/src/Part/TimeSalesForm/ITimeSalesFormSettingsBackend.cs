/*
 * Storage-side time and sales form settings, with one HasValue flag for each of the three base
 * settings. DisplaySettings nests the control's backend settings.
 */
using Jalvivex.ClientTerminal.Part.TimeSalesControl;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm {
  public interface ITimeSalesFormSettingsBackend : ITimeSalesFormSettings, ISettingsBackend, ISavable {
    bool LinkInfoHasValue { get; set; }
    bool UseFilterHasValue { get; set; }
    bool SizeFilterHasValue { get; set; }

    ITimeSalesControlSettingsBackend DisplaySettings { get; set; }
  }
}
