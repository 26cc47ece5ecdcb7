/*
 * UI-side calls of the user list view model, all tagged IsAsync. SetFilter takes a
 * Predicate<object>, the type used by WPF's ICollectionView.Filter.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using System;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListControlViewModelUI {
    [IsAsync]
    void AddRow(UserListRow row);
    [IsAsync]
    void SetFilter(Predicate<object> filter);
    [IsAsync]
    void ClearItems();
  }
}
