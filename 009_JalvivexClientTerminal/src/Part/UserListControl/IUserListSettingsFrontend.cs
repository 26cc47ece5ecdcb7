/*
 * UI-side user list settings with change notification and saving. GridSettings is typed as the
 * frontend grid settings, and there are no HasValue flags.
 */
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;
using System.ComponentModel;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListSettingsFrontend : IUserListSettings, ISettings, INotifyPropertyChangingEx, INotifyPropertyChanged, ISavable {
    IDataGridSettingsFrontend GridSettings { get; set; }
  }
}
