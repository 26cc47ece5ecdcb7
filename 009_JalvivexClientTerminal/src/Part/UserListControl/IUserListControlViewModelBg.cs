/*
 * Background-side handlers of the user list view model, all tagged IsAsync. They cover user
 * additions and changes, order and position updates, unrealized changes, execution reset, cash
 * balance updates, trader and native account parameter changes, OnStsCreated, and risk status
 * changes, plus AddOrUpdateRow and RebuildRows.
 */
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.CashBalances;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Risks.TraderState;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.UserListControl {
  public interface IUserListControlViewModelBg {
    /// <summary>
    /// The two user service handlers take a single ImmutableUserInfo, the shape of
    /// Action&lt;ImmutableUserInfo&gt;. The rest use the (sender, args) shape of
    /// EventHandler&lt;T&gt;.
    /// </summary>
    [IsAsync]
    void OnUserServiceUserAdded(ImmutableUserInfo obj);
    [IsAsync]
    void OnUserServiceUserChanged(ImmutableUserInfo obj);
    [IsAsync]
    void OnLinkableExecutionQueryServiceOrderUpdated(object sender, OrderUpdatedEventArgs e);
    [IsAsync]
    void OnLinkableExecutionQueryServicePositionChanged(object sender, PositionChangedEventArgs e);
    [IsAsync]
    void OnLinkableExecutionQueryServicePositionUnrealizedChanged(object sender, Jalvivex.ClientApi.Exec.PositionUnrealizedChangedEventArgs e);
    [IsAsync]
    void OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e);
    [IsAsync]
    void OnCashBalancesManagementServiceUserCashBalanceUpdated(object sender, UserCashBalanceUpdatedEventArgs e);
    [IsAsync]
    void OnTraderParametersProviderTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e);
    [IsAsync]
    void OnStsCreated(object sender, TraderStateRegistryEventArgs<IClientTraderState> args);
    [IsAsync]
    void OnNativeAccountIdParametersProviderNativeAccountIdParametersChanged(object sender, ParametersChangedEventArgs<NativeAccountIdParameters> e);
    /// <summary>
    /// riskStatus and role are nullable and default to null, so calling AddOrUpdateRow(traderId,
    /// market) passes neither.
    /// </summary>
    [IsAsync]
    void AddOrUpdateRow(string traderId, Jalvivex.Config.Enums.MajorMarkets market, Jalvivex.Risks.TraderRiskStatus? riskStatus = null, Jalvivex.Common.Transport.Tcp.Messages.Data.UserRole? role = null);
    [IsAsync]
    void RebuildRows();
    [IsAsync]
    void OnRiskStatusProviderRiskStatusChanged(object sender, Jalvivex.ClientApi.Exec.RiskStatuses.RiskStatusChangedEventArgs e);
  }
}
