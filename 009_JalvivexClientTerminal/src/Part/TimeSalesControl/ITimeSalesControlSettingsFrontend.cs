/*
 * UI-side form of the time and sales settings. It adds change notification and ISavable, carries
 * no HasValue flags, and types GridSettings as the frontend grid settings.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.TimeSalesControl {
  public interface ITimeSalesControlSettingsFrontend : ITimeSalesControlSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable {
    IDataGridSettingsFrontend GridSettings { get; set; }
  }
}
