/*
 * UI-side total position row settings with change notification and saving. GridSettings uses the
 * frontend grid type, and no HasValue flags appear here.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.TotalPositionRowControl {
  public interface ITotalPositionRowControlSettingsFrontend : ITotalPositionRowControlSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable {
    IDataGridSettingsFrontend GridSettings { get; set; }
  }
}
