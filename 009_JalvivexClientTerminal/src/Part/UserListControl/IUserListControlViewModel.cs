/*
 * Full user list view model. It combines an observable row collection, a selection, market and
 * text filters, a collection view, four commands, and IDisposable.
 */
using Jalvivex.Config.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListControlViewModel : IDisposable {
    ObservableCollection<UserListRow> UserListRows { get; }
    UserListRow SelectedItem { get; set; }
    IUserListSettingsFrontend Settings { get; }
    IEnumerable<MajorMarkets> Markets { get; }
    MajorMarkets SelectedMarket { get; set; }
    string Filter { get; set; }
    /// <summary>
    /// IsSupermanager is read-only, unlike the two filter toggles that follow it.
    /// </summary>
    bool IsSupermanager { get; }
    bool ShowBadRiskRatioOnly { get; set; }
    bool ShowAutoflatProblemsOnly { get; set; }
    /// <summary>
    /// UserListView is read-only and separate from the ObservableCollection of rows above.
    /// </summary>
    UserListCollectionView UserListView { get; }
    void ApplySettings(IUserListSettingsFrontend settings);

    ICommand LoadUserCommand { get; }
    ICommand ShowPositionsFormCommand { get; }
    ICommand ShowOrdersFormCommand { get; }
    ICommand ShowTraderParametersEditFormCommand { get; }
  }
}
