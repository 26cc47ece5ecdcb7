/*
 * Storage-side user list form settings, nesting the user list control's backend settings as
 * DisplaySettings.
 */
using Jalvivex.ClientTerminal.Part.UserListControl;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.UserListForm {
  public interface IUserListFormSettingsBackend : IUserListFormSettings, ISettingsBackend, ISavable {
    IUserListSettingsBackend DisplaySettings { get; set; }
  }
}
