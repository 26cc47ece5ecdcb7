/*
 * UI-side time and sales form settings. They add change notification, saving and the linkable
 * window presenter contracts, and DisplaySettings nests the control's frontend settings, mirroring
 * the backend form.
 */
using Jalvivex.ClientTerminal.Part.TimeSalesControl;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.TimeSalesForm {
  public interface ITimeSalesFormSettingsFrontend : ITimeSalesFormSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable, ILinkableWindowPresenterSettingsFrontend, ILinkableWindowPresenterSettings, IWindowPresenterSettings {
    ITimeSalesControlSettingsFrontend DisplaySettings { get; set; }
  }
}
