/*
 * A grid row for one trader that holds the trader's trading parameters, balance, P&L and risk
 * status, and computes risk figures and a visibility test from them. Rows are made through Create,
 * which builds a Castle proxy of this abstract class; Castle can intercept only virtual members,
 * so the plain stored properties are virtual. The computed properties are not virtual, and
 * listeners are told about them only when Refresh raises them. The constructor fills whichever
 * inputs are non-null, and later Update calls overwrite parts of the row. Callers then call
 * Refresh so TotalBalance and the risk indicators are announced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;

namespace Jalvivex.ClientTerminal.Part.UserListControl
{
    [Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class UserListRow : AutoNotifyBaseClass
    {
        /// <summary>
        /// Backing field for Role, because its setter also derives IsStatements.
        /// </summary>
        private UserRole? _role;

        /// <summary>
        /// Null trading parameters, account id parameters or balance leave the matching properties
        /// at null. The state is passed to UpdatePnl even when null, which then sets RiskStatus to
        /// WithinRiskLimits.
        /// </summary>
        protected UserListRow(string traderId, UserRole? role, ImmutableTradingParameters tradingParameters, double? balance, ISegmentTraderState sts, NativeAccountIdParameters nativeAccountIdParameters)
        {
            UserName = traderId;
            Role = role;
            if (tradingParameters != null)
                UpdateTradingParameters(tradingParameters);
            if (nativeAccountIdParameters != null)
                UpdateNativeAccountIdParameters(nativeAccountIdParameters);
            if (balance != null)
                UpdateBalance(balance.Value);
            UpdatePnl(sts);
        }

        /// <summary>
        /// Overwrites all eight parameter-based properties at once. RiskRatio, WorstPossibleResult
        /// and the other computed figures that depend on them are announced only by a later
        /// Refresh.
        /// </summary>
        public void UpdateTradingParameters(ImmutableTradingParameters parameters)
        {
            StopLoss = parameters.StopLoss;
            ComissionRate = parameters.CommissionRate;
            DayBuyingPower = parameters.DayBP;
            NightBuyingPower = parameters.NightBP;
            ExecutionServer = parameters.ExecutionServer;
            PctAutoFlat = parameters.PctAutoFlat;
            IsBlocked = parameters.IsBlocked;
            MinBalanceThreshold = parameters.MinBalanceThreshold;
        }

        public void UpdateNativeAccountIdParameters(NativeAccountIdParameters parameters)
        {
            NativeAccountId = parameters.NativeAccountId;
        }

        /// <summary>
        /// These four properties have no setters, so listeners learn that they changed only through
        /// these explicit notifications.
        /// </summary>
        private void UpdateRiskIndicators()
        {
            RaisePropertyChanged(() => IsOutOfLimitsWithOpenPositions);
            RaisePropertyChanged(() => WorstPossibleResult);
            RaisePropertyChanged(() => RiskRatio);
            RaisePropertyChanged(() => IsRiskRatioLessThanOne);
        }

        /// <summary>
        /// A null state resets RiskStatus to WithinRiskLimits but leaves the previous P&amp;L and used buying
        /// power untouched.
        /// </summary>
        public void UpdatePnl(IReadonlyTraderState sts)
        {
            if (sts == null)
            {
                RiskStatus = TraderRiskStatus.WithinRiskLimits;
                return;
            }
            Realized = sts.Overalls.Realized;
            Unrealized = sts.Overalls.Unrealized;
            Fees = sts.Overalls.Fees;
            Net = sts.Overalls.NetDayPnL;
            try
            {
                // When this throws Level1QuoteUndefinedException, NaN is stored. NaN is neither
                // null nor 0, so IsOutOfLimitsWithOpenPositions goes on to check the status and
                // the Net threshold for that row.
                UsedBuyingPower = sts.GetUsedBuyingPower();
            }
            catch (Level1QuoteUndefinedException)
            {
                UsedBuyingPower = double.NaN;
            }
            RiskStatus = sts.RiskStatus;
        }

        public void UpdateBalance(double balanceUpdate)
        {
            Balance = balanceUpdate;
        }

        /// <summary>
        /// Raises TotalBalance and the four risk indicators. IsCloseOnly is not raised here.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(() => TotalBalance);
            UpdateRiskIndicators();
        }

        public string UserName { get; }

        public virtual UserRole? Role
        {
            get { return _role; }
            set
            {
                _role = value;
                // IsStatements is null when the role is unknown; otherwise it is true only for
                // StatementsTrader.
                IsStatements = _role.HasValue ? Role == UserRole.StatementsTrader : (bool?)null;
                RaisePropertyChanged("Role");
                RaisePropertyChanged("IsStatements");
            }
        }

        public virtual bool? IsStatements { get; set; }
        public virtual string NativeAccountId { get; set; }
        public virtual string ExecutionServer { get; set; }
        public virtual double? NightBuyingPower { get; set; }
        public virtual double? DayBuyingPower { get; set; }
        public virtual double? ComissionRate { get; set; }
        public virtual double? StopLoss { get; set; }
        public virtual double? Balance { get; set; }
        public virtual double? Realized { get; set; }
        public virtual double? Fees { get; set; }
        public virtual double? Unrealized { get; set; }
        public virtual double? Net { get; set; }
        public virtual double? PctAutoFlat { get; set; }
        public virtual double? UsedBuyingPower { get; set; }
        public virtual bool IsBlocked { get; set; }
        public virtual TraderRiskStatus RiskStatus { get; set; }

        public virtual double? MinBalanceThreshold { get; set; }

        public double? TotalBalance
        {
            get
            {
                // For example, Balance 10000 and Net -250 give 9750; if either is missing the
                // total is null, not a partial sum.
                if (Balance == null || Net == null)
                    return null;
                return Balance + Net;
            }
        }

        public bool IsOutOfLimitsWithOpenPositions
        {
            get
            {
                // A row with no used buying power, or none at all, never counts as out of limits,
                // whatever its status.
                if (UsedBuyingPower == null || UsedBuyingPower == 0)
                    return false;
                if (RiskStatus == TraderRiskStatus.OutOfLimits)
                    return true;
                var x = Net;
                // For example, with StopLoss 1000 and PctAutoFlat 0.8 the threshold is -800, so
                // Net -900 gives true and Net -700 gives false. If Net, StopLoss or PctAutoFlat is
                // null, the lifted comparison is false.
                var y = (-1) * StopLoss * PctAutoFlat;
                return (x < y);
            }
        }

        public double? RiskRatio
        {
            get
            {
                // A missing, zero or negative stop loss gives a ratio of exactly 1, which does not
                // count as below one. For example, Balance 5000, MinBalanceThreshold 1000 and
                // StopLoss 2000 give 2.0. If Balance or the threshold is null, the ratio is null.
                if (IsNullOrZero(StopLoss) || StopLoss < 0) return 1;
                double? balanceWithoutCorrection = Balance - MinBalanceThreshold;
                return balanceWithoutCorrection/StopLoss;
            }
        }

        private bool IsNullOrZero(double? value)
        {
            return value == null ? true : value.Value.Equals(0);
        }

        public bool IsRiskRatioLessThanOne
        {
            // A null RiskRatio compares as false, so such rows never count as below one.
            get { return RiskRatio < 1; }
        }

        public bool IsCloseOnly
        {
            get { return RiskStatus == TraderRiskStatus.CloseOnly; }
        }

        public double? WorstPossibleResult
        {
            get
            {
                if (Balance == null || StopLoss == null)
                    return null;
                // For example, Balance 10000 with StopLoss 1500 gives 8500.
                return Balance - StopLoss;
            }
        }

        /// <summary>
        /// The text filter is applied first. If a set of logins is given, the lower-cased user name
        /// must also be in it; a null set adds no restriction. The flags then narrow the result
        /// further.
        /// </summary>
        public bool IsVisible(ISet<string> managedUsersLoweredLogins, bool showAutoflatProblemsOnly, bool showBadRiskRatioOnly, bool showCloseOnly, string filter)
        {
            bool isAccordingToFilter = TextFilter(filter);
            if (isAccordingToFilter && managedUsersLoweredLogins != null)
            {
                isAccordingToFilter = managedUsersLoweredLogins.Contains(UserName.ToLowerInvariant());
            }

            return IsNeedToBeDisplayed(showAutoflatProblemsOnly, showBadRiskRatioOnly, showCloseOnly, isAccordingToFilter);
        }

        /// <summary>
        /// The selected flags combine with OR: a row passes if it meets any selected condition, and
        /// it must also pass the filter. The bad risk ratio condition also requires that the user
        /// is not blocked. For example, with bad ratio and close-only selected, a blocked
        /// close-only user is shown, but a blocked user whose only problem is a low ratio is not.
        /// With no flags set, the filter alone decides.
        /// </summary>
        private bool IsNeedToBeDisplayed(bool showAutoflatProblemsOnly, bool showBadRiskRatioOnly, bool showCloseOnly, bool isAccordingToFilter)
        {
            if (showBadRiskRatioOnly && showAutoflatProblemsOnly && showCloseOnly)
                return ((IsRiskRatioLessThanOne && !IsBlocked) || IsOutOfLimitsWithOpenPositions || IsCloseOnly) && isAccordingToFilter;

            if (showBadRiskRatioOnly && showCloseOnly)
                return ((IsRiskRatioLessThanOne && !IsBlocked) || IsCloseOnly) && isAccordingToFilter;

            if (showCloseOnly && showAutoflatProblemsOnly)
                return (IsCloseOnly || IsOutOfLimitsWithOpenPositions) && isAccordingToFilter;

            if (showBadRiskRatioOnly && showAutoflatProblemsOnly)
                return ((IsRiskRatioLessThanOne && !IsBlocked) || IsOutOfLimitsWithOpenPositions) && isAccordingToFilter;

            if (showCloseOnly)
                return IsCloseOnly && isAccordingToFilter;

            if (showBadRiskRatioOnly)
                return IsRiskRatioLessThanOne && !IsBlocked && isAccordingToFilter;

            if (showAutoflatProblemsOnly)
                return IsOutOfLimitsWithOpenPositions && isAccordingToFilter;

            return isAccordingToFilter;
        }

        /// <summary>
        /// Prefix match, ignoring case, on the user name, account id or execution server. An empty
        /// filter matches every row. Filter must not be null, because StartsWith throws
        /// ArgumentNullException on null.
        /// </summary>
        private bool TextFilter(string filter)
        {
            return UserName.StartsWith(filter, StringComparison.OrdinalIgnoreCase) ||
                    (NativeAccountId != null &&
                     NativeAccountId.StartsWith(filter, StringComparison.OrdinalIgnoreCase)) ||
                    (ExecutionServer != null &&
                     ExecutionServer.StartsWith(filter, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Changes only the status; the indicators that depend on it are announced only by a later
        /// Refresh.
        /// </summary>
        public void UpdateRiskStatus(TraderRiskStatus traderRiskStatus)
        {
            RiskStatus = traderRiskStatus;
        }

        public static UserListRow Create(string traderId, UserRole? role, ImmutableTradingParameters parameters, double? balance, ISegmentTraderState sts, NativeAccountIdParameters nativeAccountIdParameters)
        {

            // The abstract class can't be constructed directly, so the proxy creator builds the
            // instance and forwards these arguments to the protected constructor.
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<UserListRow>(traderId, role, parameters, balance, sts, nativeAccountIdParameters);
        }
    }
}
