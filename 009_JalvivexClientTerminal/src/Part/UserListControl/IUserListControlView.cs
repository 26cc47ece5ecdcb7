/*
 * Disposable user list view that takes frontend settings through ApplySettings.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListControlView : IDisposable {
    void ApplySettings(IUserListSettingsFrontend settings);
  }
}
