/*
 * Maintains the trader list for one selected market. Each row is keyed by its lowercased trader id
 * in a dictionary and mirrored in an observable collection, which a filterable collection view
 * wraps. User, trading-parameter, account-id, cash-balance, risk-status and trader-state events
 * are subscribed through the background resolver and all end in AddOrUpdateRow, which builds a row
 * only when trading parameters exist for that trader and market. Order, position and reset events
 * instead feed a buffered queue whose batches are deduplicated before rows are refreshed from
 * trader state. Filter text and checkbox changes are throttled by 500 ms, written back to the
 * settings object and then turned into a predicate on the view; ApplySettings must run before
 * anything reads _settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.CashBalances;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.RiskStatuses;
using Jalvivex.ClientApi.Users;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.NativeAccountId;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;
using Jalvivex.Config;
using Jalvivex.Config.Enums;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Navigation;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using NLog;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.UserListControl
{
	/// <summary>
	/// Abstract, so it is not constructed directly; the static Create asks
	/// ContextCheckingProxyCreatorWithDependencyResolution for an instance, passing this type, its
	/// UI and background interfaces and the dispatcher provider.
	/// </summary>
	public abstract class UserListControlViewModel : SettingsAwareNotifyPropertyChangedViewModelBase<IUserListSettingsFrontend>,
		IUserListControlViewModel, IDisposable, IUserListControlViewModelUI, IUserListControlViewModelBg, IDataErrorInfo
	{
		private readonly Logger _logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Keys are lowercased trader ids, because AddOrUpdateRow lowers every id before the
		/// lookup. It holds the same rows as UserListRows and is cleared together with it in
		/// RebuildRows.
		/// </summary>
		private readonly Dictionary<string, UserListRow> _rowsDictionary = new Dictionary<string, UserListRow>();
		/// <summary>
		/// Both resolvers are filled by ContextResolutionUtil at construction. In this class,
		/// members of the UI interface are called only through _uiResolver and members of the
		/// background interface only through _backgroundResolver.
		/// </summary>
		private readonly IUserListControlViewModelUI _uiResolver;
		private readonly IUserListControlViewModelBg _backgroundResolver;
		private readonly IDisposable _contextResolverHandle;
		private readonly IUserService _userService;
		private readonly ILinkableExecutionQueryService _linkableExecutionQueryService;
		private readonly ICashBalancesProvider _cashBalancesProvider;
		private readonly NativeAccountIdParametersProvider _nativeAccountIdParametersProvider;
		private readonly AlteRorParametersProvider _alteRorParametersProvider;
		private readonly IResetExecutionService _resetExecutionService;
		private readonly IGenericTraderStateRegistry<ClientApi.Exec.State.IClientTraderState> _segmentTraderStateReusableFactory;
		private readonly IWindowsNavigator _windowsNavigator;
		private readonly IUsersProvider _usersProvider;
		private readonly IRiskStatusProvider _riskStatusProvider;
		private readonly IDisposable _control;
		/// <summary>
		/// Set when the last LoadUser request returned no user and cleared whenever Filter is
		/// assigned; the IDataErrorInfo indexer reads it.
		/// </summary>
		private bool _loadUserFailed;
		private bool _showBadRiskRatioOnly;
		private bool _showCloseOnly;
		private bool _showAutoflatProblemsOnly;
		private MajorMarkets _selectedMarket;
		private readonly SimpleDelegateCommand _showTraderParametersEditFormCommand;
		
		public ObservableCollection<UserListRow> UserListRows { get; } = new ObservableCollection<UserListRow>();
		private readonly ITradingModeIdentity _tradingModeIdentity;
		private readonly ICurrentUserService _currentUserService;
		private string _filter = string.Empty;
		private UserListRow _selectedItem;
		private IUserListSettingsFrontend _settings;
		/// <summary>
		/// Raised only by FilterUsers; the constructor wraps it in a throttled observable that
		/// calls OnFilterRequired.
		/// </summary>
		private EventHandler _filterRequired;

		public UserListControlViewModel(
			IDispatcherProvider uiDispatcher,
			IUsersProvider usersProvider,
			IUserService userService,
			ILinkableExecutionQueryService linkableExecutionQueryService,
			ICashBalancesProvider cashBalancesProvider,
			AlteRorParametersProvider alteRorParametersProvider,
			IResetExecutionService resetExecutionService, 
			IGenericTraderStateRegistry<ClientApi.Exec.State.IClientTraderState> segmentTraderStateReusableFactory, 
			IWindowsNavigator windowsNavigator,
			ITradingModeIdentity tradingModeIdentity,
			NativeAccountIdParametersProvider nativeAccountIdParametersProvider,
			ICurrentUserService currentUserService, 
			IRiskStatusProvider riskStatusProvider)
		{
			// Must come first: it fills _uiResolver and _backgroundResolver, and the event
			// subscriptions below hand out their methods.
			_contextResolverHandle = ContextResolutionUtil.SetupContextResolution
				<UserListControlViewModel, IUserListControlViewModelUI, IUserListControlViewModelBg>(
					uiDispatcher, this, out _uiResolver, out _backgroundResolver);
			
			UserListView = new UserListCollectionView(UserListRows);

			LoadUserCommand = new SimpleDelegateCommand((s, p) => LoadUser());
			ShowPositionsFormCommand = new SimpleDelegateCommand((s, p) => ShowPositionsForm());
			ShowOrdersFormCommand = new SimpleDelegateCommand((s, p) => ShowOrdersForm());
			// The command can execute only while a row is selected; the SelectedItem setter
			// signals when that changes.
			_showTraderParametersEditFormCommand = new SimpleDelegateCommand((s, p) => ShowTraderParametersEditForm(),
				(s, p) => _selectedItem != null);

			var observable = Observable.FromEventPattern<EventHandler, EventArgs>(
				h => _filterRequired += h, h => _filterRequired -= h);
			// Throttle emits only after 500 ms with no new raise. For example, raises at 0, 200
			// and 400 ms lead to a single OnFilterRequired call near 900 ms.
			_control = observable.Throttle(TimeSpan.FromMilliseconds(500)).Subscribe(args => OnFilterRequired());


		    _userService = userService;
			_userService.UserAdded += _backgroundResolver.OnUserServiceUserAdded;
			_userService.UserChanged += _backgroundResolver.OnUserServiceUserChanged;
			_tradingModeIdentity = tradingModeIdentity;
			_currentUserService = currentUserService;
			_resetExecutionService = resetExecutionService;
			_segmentTraderStateReusableFactory = segmentTraderStateReusableFactory;
			_segmentTraderStateReusableFactory.Created += _backgroundResolver.OnStsCreated;
			_windowsNavigator = windowsNavigator;
			_alteRorParametersProvider = alteRorParametersProvider;
			_alteRorParametersProvider.ParametersChanged += _backgroundResolver.OnTraderParametersProviderTraderParametersChanged;
			_nativeAccountIdParametersProvider = nativeAccountIdParametersProvider;
			_nativeAccountIdParametersProvider.ParametersChanged += _backgroundResolver.OnNativeAccountIdParametersProviderNativeAccountIdParametersChanged;
			_cashBalancesProvider = cashBalancesProvider;
			_cashBalancesProvider.UserCashBalanceUpdated += _backgroundResolver.OnCashBalancesManagementServiceUserCashBalanceUpdated;
			_riskStatusProvider = riskStatusProvider;
			_riskStatusProvider.RiskStatusChanged += 
				_backgroundResolver.OnRiskStatusProviderRiskStatusChanged;
			// linkableExecutionQueryService MUST have link "All"
			_linkableExecutionQueryService = linkableExecutionQueryService;
			_linkableExecutionQueryService.Link = "*";
			
			_linkableExecutionQueryService.OrderUpdated += _backgroundResolver.OnLinkableExecutionQueryServiceOrderUpdated;
			_linkableExecutionQueryService.PositionChanged += _backgroundResolver.OnLinkableExecutionQueryServicePositionChanged;
			_linkableExecutionQueryService.PositionUnrealizedChanged +=
				_backgroundResolver.OnLinkableExecutionQueryServicePositionUnrealizedChanged;
			
			_resetExecutionService.ExecutionReset += _backgroundResolver.OnResetExecutionServiceExecutionReset;
			_usersProvider = usersProvider;
			
			// The queue is a field initializer, so it already exists when this handler is
			// attached.
			_stsUpdateQueue.Dequeued += CheckUpdatesLoop;
		}

		/// <summary>
		/// Computed from the selected market and the current trading mode on every read, so it
		/// follows market changes without caching.
		/// </summary>
		private Guid SelectedSegmentId
		{
			get
			{
				return _selectedMarket.ToTradingMarket(_tradingModeIdentity.TradingMode).ToGuid();
			}
		}

		/// <summary>
		/// Receives trader ids from UpdatePnlRelatedFields and hands them to CheckUpdatesLoop in
		/// batches. RebuildRows clears it, so ids queued for the previous market are dropped.
		/// </summary>
		private readonly BufferedQueue<string> _stsUpdateQueue =
			new BufferedQueue<string>(500);

		private void CheckUpdatesLoop(object sender, DequeuedEventArgs<string> dequeuedEventArgs)
		{
			// A trader touched several times in one batch is processed once: a batch of a, b, a
			// yields a and b.
			var items = dequeuedEventArgs.Dequeued.Distinct();

			foreach (var trader in items)
			{
				var segmentMarketAndLogin = new SegmentMarketAndLogin(SelectedSegmentId, _selectedMarket, trader);
				var sts = _segmentTraderStateReusableFactory.Find(segmentMarketAndLogin);

				// normal situation if no sts found
				if (sts == null)
				{
					_logger.Warn("Sts for market {0} and trader {1} is not build yet", _selectedMarket, trader);
					continue;
				}

				// Risk status is passed as null, so the row keeps its current value. An unknown
				// user gives a null role, which also leaves the row's role unchanged.
				_backgroundResolver.AddOrUpdateRow(sts.TraderName, sts.Market, null, _userService[trader]?.Role);
			}
		}

		/// <summary>
		/// Detaches every handler the constructor attached and clears the rows through _uiResolver
		/// before _contextResolverHandle is disposed. The injected risk status provider is disposed
		/// here as well, not only unsubscribed.
		/// </summary>
		public override void Dispose()
		{
			_stsUpdateQueue.Dispose();
			_userService.UserAdded -= _backgroundResolver.OnUserServiceUserAdded;
			_userService.UserChanged -= _backgroundResolver.OnUserServiceUserChanged;
			_linkableExecutionQueryService.OrderUpdated -= _backgroundResolver.OnLinkableExecutionQueryServiceOrderUpdated;
			_linkableExecutionQueryService.PositionChanged -= _backgroundResolver.OnLinkableExecutionQueryServicePositionChanged;
			_linkableExecutionQueryService.PositionUnrealizedChanged -=
				_backgroundResolver.OnLinkableExecutionQueryServicePositionUnrealizedChanged;
			_resetExecutionService.ExecutionReset -= _backgroundResolver.OnResetExecutionServiceExecutionReset;
			_cashBalancesProvider.UserCashBalanceUpdated -= _backgroundResolver.OnCashBalancesManagementServiceUserCashBalanceUpdated;
			_segmentTraderStateReusableFactory.Created -= _backgroundResolver.OnStsCreated;
			_alteRorParametersProvider.ParametersChanged -= _backgroundResolver.OnTraderParametersProviderTraderParametersChanged;
			_nativeAccountIdParametersProvider.ParametersChanged -= _backgroundResolver.OnNativeAccountIdParametersProviderNativeAccountIdParametersChanged;
			UserListView.Dispose();
		    _control.Dispose();
			_uiResolver.ClearItems();
			_contextResolverHandle.Dispose();
			_riskStatusProvider.RiskStatusChanged -= _backgroundResolver.OnRiskStatusProviderRiskStatusChanged;
			_riskStatusProvider.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Added and changed users both go through AddOrUpdateUser for the selected market with no
		/// risk status. A null user is logged and ignored.
		/// </summary>
		void IUserListControlViewModelBg.OnUserServiceUserAdded(ImmutableUserInfo user)
		{
			if (user == null)
			{
				_logger.Error("Got null user");
				return;
			}
			AddOrUpdateUser(user.Login, user.Role);
		}

		void IUserListControlViewModelBg.OnUserServiceUserChanged(ImmutableUserInfo user)
		{
			if (user == null)
			{
				_logger.Error("Got null user update");
				return;
			}
			AddOrUpdateUser(user.Login, user.Role);
		}
		
		private void ShowOrdersForm()
		{
			CombineFilterAndNavigate(@"Account", @"Market",_windowsNavigator.NavigateToOrdersAndExecutions);
		}

		private void ShowTraderParametersEditForm()
		{
			if (SelectedItem == null)	return;
			// Only a row whose IsStatements equals false opens the editor; any other value returns
			// without navigating.
			if (SelectedItem.IsStatements != false) return;
			_windowsNavigator.NavigateToTraderParametersEdit(SelectedItem.UserName, _selectedMarket);
		}

		private void LoadUser()
		{
			// An empty filter has no login to look up, so no request is sent.
			if (string.IsNullOrEmpty(_filter))
			{
				return;
			}
			_usersProvider.LoadManagedUserAsync(_filter, OnUserInfoResponse);
		}

		private void OnUserInfoResponse(UserInfoResponse response)
		{
			_loadUserFailed = (response.User == null);
			// Raising PropertyChanged for Filter makes a WPF binding read the IDataErrorInfo
			// indexer again, which then shows or clears the not-found message.
			RaisePropertyChanged(nameof(Filter));
		}

		private void FilterUsers()
		{
			// Only the throttled subscription listens to this event, so the call just schedules
			// OnFilterRequired.
			_filterRequired?.Invoke(this, null);
		}

		private void ShowPositionsForm()
		{
			CombineFilterAndNavigate(@"Account", @"Market", _windowsNavigator.NavigateToPositions);
		}

		/// <summary>
		/// Builds the filter text passed to the navigator. With row trader1 selected it yields
		/// [Account]='trader1' and [Market]='M', where M is _settings.Market as text; with no
		/// selection only the market clause remains.
		/// </summary>
		private void CombineFilterAndNavigate(string accountPropertyName, string marketPropertyName, Action<string> func)
        {
            var filter = string.Empty;

            if (SelectedItem != null)
            {
                filter = "[" + accountPropertyName + "]='" + SelectedItem.UserName + "' and ";
            }
            filter += $"[{marketPropertyName}]='{_settings.Market}'";

            func(filter);
        }

		public UserListRow SelectedItem
		{
			get => _selectedItem;
			set
			{
				_selectedItem = value;
				// Lets the edit command re-read its can-execute condition, which depends on
				// _selectedItem.
				_showTraderParametersEditFormCommand.SignalCanExecuteChanged();
			}
		}

		/// <summary>
		/// Runs once per throttled burst. It copies back into settings only the values that differ
		/// from them, then rebuilds the view predicate, so _settings must already be set.
		/// </summary>
		private void OnFilterRequired()
		{
			if (_filter != _settings.Filter)
			{
				_settings.Filter = Filter;
			}

			if (_showAutoflatProblemsOnly != _settings.ShowAutoflatProblemsOnly)
			{
				_settings.ShowAutoflatProblemsOnly = ShowAutoflatProblemsOnly;
			}

			if (_showBadRiskRatioOnly != _settings.ShowBadRiskRatioOnly)
			{
				_settings.ShowBadRiskRatioOnly = ShowBadRiskRatioOnly;
			}

			if (_showCloseOnly != _settings.ShowCloseOnly)
			{
				_settings.ShowCloseOnly = ShowCloseOnly;
			}

			SetFilters();
		}

		public static UserListControlViewModel Create(IDispatcherProvider uiDispatcher)
		{
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create
                  <UserListControlViewModel, IUserListControlViewModelUI, IUserListControlViewModelBg>(uiDispatcher);
		}

		public IEnumerable<MajorMarkets> Markets => MarketsUtils.ActiveMarkets;


		/// <summary>
		/// The field is always updated, but settings are written and rows rebuilt only when the
		/// value differs from _settings.Market. Assigning the market already in settings therefore
		/// causes no rebuild; _settings must be non-null.
		/// </summary>
		public MajorMarkets SelectedMarket
		{
			get => _selectedMarket;
			set
			{
				_selectedMarket = value;
				if (_settings.Market == value) return;
				_settings.Market = _selectedMarket;
				_backgroundResolver.RebuildRows();
			}
		}

		public string Filter
		{
			get => _filter;
			set
			{
				// Any new text clears the not-found error. Filtering is only scheduled through the
				// throttle, not applied here.
				_filter = value;
				_loadUserFailed = false;
				FilterUsers();
				RaisePropertyChanged(nameof(Filter));
			}
		}
		public virtual bool IsSupermanager => _currentUserService.IsSupermanagerSync();

		/// <summary>
		/// This flag and the two that follow share one pattern: store the value, schedule throttled
		/// filtering, notify.
		/// </summary>
		public bool ShowCloseOnly
		{
			get => _showCloseOnly;
			set
			{
				_showCloseOnly = value;
				FilterUsers();
				RaisePropertyChanged(nameof(ShowCloseOnly));
			}
		}

		public bool ShowBadRiskRatioOnly
		{
			get => _showBadRiskRatioOnly;
			set
			{
				_showBadRiskRatioOnly = value;
				FilterUsers();
				RaisePropertyChanged(nameof(ShowBadRiskRatioOnly));
			}
		}

		public bool ShowAutoflatProblemsOnly
		{
			get => _showAutoflatProblemsOnly;
			set
			{
				_showAutoflatProblemsOnly = value;
				FilterUsers();
				RaisePropertyChanged(nameof(ShowAutoflatProblemsOnly));
			}
		}

		private void SetFilters()
		{
			var filter = GetFilter();
			_uiResolver.SetFilter(filter);
		}

		public UserListCollectionView UserListView { get; }

		public void ApplySettings(IUserListSettingsFrontend settings) => SettingsApplier.ApplySettings(settings);

		protected override void ApplySettings(IUserListSettingsFrontend oldSettings, IUserListSettingsFrontend settings)
		{
			// Assigned first because UpdateMarketFromSettings compares against the new settings
			// and OnFilterRequired reads them. Each setter below schedules filtering, and the
			// throttle merges them with the final FilterUsers into one OnFilterRequired call,
			// which finds nothing to write back.
			_settings = settings;
			UpdateMarketFromSettings(settings);
			Filter = settings.Filter;
			ShowAutoflatProblemsOnly = settings.ShowAutoflatProblemsOnly;
			ShowBadRiskRatioOnly = settings.ShowBadRiskRatioOnly;
			ShowCloseOnly = settings.ShowCloseOnly;
			FilterUsers();
		}

		private void UpdateMarketFromSettings(IUserListSettingsFrontend settings)
		{
			// Sets the field directly rather than through SelectedMarket, so settings are not
			// written back; rows are rebuilt only on an actual change.
			if (settings.Market == _selectedMarket) return;
			_selectedMarket = settings.Market;
			RaisePropertyChanged(() => SelectedMarket);

			_backgroundResolver.RebuildRows();
		}

		public ICommand LoadUserCommand { get; }

		public ICommand ShowPositionsFormCommand { get; }

		public ICommand ShowOrdersFormCommand { get; }

		public ICommand ShowTraderParametersEditFormCommand => _showTraderParametersEditFormCommand;


		void IUserListControlViewModelBg.OnRiskStatusProviderRiskStatusChanged(object sender, Jalvivex.ClientApi.Exec.RiskStatuses.RiskStatusChangedEventArgs e)
		{
			// Events for other markets are dropped. For the selected market the new risk status is
			// applied, or a row is created if the trader has trading parameters.
			if (e.RiskStatus.Market != _selectedMarket) return;


			var traderId = e.RiskStatus.TraderId;



			_backgroundResolver.AddOrUpdateRow(traderId, e.RiskStatus.Market, e.RiskStatus.RiskStatus,
				_userService[traderId]?.Role);

		}

		void IUserListControlViewModelBg.OnStsCreated(object sender,
			TraderStateRegistryEventArgs<ClientApi.Exec.State.IClientTraderState> args)
		{
			var sts = args.TraderState;
			// Every new trader state is subscribed for risk status before the market check,
			// whatever its market. Only a state for the selected market gets a row here.
			_riskStatusProvider.SubscribeOnSts(sts);

			if (_selectedMarket != sts.Market) return;

			_backgroundResolver.AddOrUpdateRow(sts.TraderName, sts.Market, null,
				_userService[sts.TraderName]?.Role);
		}

        void IUserListControlViewModelBg.OnTraderParametersProviderTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
        {
            // The row is rebuilt from the providers, not from e, because AddOrUpdateRow looks the
            // parameters up again.
            if (!Equals(_selectedMarket, e.Key.Market)) return;

            var traderId = e.Key.Login;

            _backgroundResolver.AddOrUpdateRow(traderId, e.Key.Market, null,
                _userService[traderId]?.Role);
        }

        void IUserListControlViewModelBg.OnNativeAccountIdParametersProviderNativeAccountIdParametersChanged(
            object sender, 
            ParametersChangedEventArgs<NativeAccountIdParameters> e)
        {
            if (_selectedMarket != e.Parameters.Market) return;

            var traderId = e.Parameters.TraderId;

            _backgroundResolver.AddOrUpdateRow(traderId, e.Parameters.Market, null,
                _userService[traderId]?.Role);
        }


	    void IUserListControlViewModelBg.RebuildRows()
		{
			// Queued ids are cleared before anything else, even when there is no user service,
			// then every known user is re-added. A user gets a row only if trading parameters
			// exist for the selected market.
			_stsUpdateQueue.Clear();

			if (_userService == null) return;
		
			_rowsDictionary.Clear();
			_uiResolver.ClearItems();
			foreach (var user in _userService.Users)
			{
				AddOrUpdateUser(user.Login, user.Role);
			}
		}

		private void AddOrUpdateUser(string userId, UserRole role)
		{
			_backgroundResolver.AddOrUpdateRow(userId, _selectedMarket, null, role);
		}

		/// <summary>
		/// Returns the first balance that GetBalance accepts for the selected market, or null when
		/// no record matches.
		/// </summary>
		private double? FindBalance(string userId)
		{
			foreach (var record in _cashBalancesProvider.GetBalances(userId))
			{
				var balance = GetBalance(userId, record);
				if (balance.HasValue) return balance;
			}
			return null;
		}

		void IUserListControlViewModelBg.OnCashBalancesManagementServiceUserCashBalanceUpdated(object sender, UserCashBalanceUpdatedEventArgs e)
		{
			var userId = e.UserId;
			// The event's record only decides whether the update is relevant; AddOrUpdateRow reads
			// the balance again through FindBalance.
			var balance = GetBalance(userId, e.CashBalanceRecord);
			if (balance == null) return;

			_backgroundResolver.AddOrUpdateRow(userId, _selectedMarket, null, _userService[userId]?.Role);
		}

		private double? GetBalance(string traderId, CashBalanceRecord record)
		{
			// Null unless the trader is a known user and the record matches both the selected
			// market's currency and the market itself.
			if (_userService[traderId] == null) return null;
			if (_selectedMarket.GetCurrency() != record.Currency) return null;
			if (_selectedMarket != record.TradingMarket.ToMajorMarket()) return null;
			return record.Balance;
		}

		void IUserListControlViewModelBg.OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e)
		{
			if (_selectedMarket != e.Market) return;
			foreach (var traderId in e.LoweredTraderIds)
			{
				// The reset ids are already lowered, so they match the dictionary keys. Traders
				// without a row are skipped, so a reset never creates rows.
				if (!_rowsDictionary.ContainsKey(traderId)) continue;

				UpdatePnlRelatedFields(traderId);
			}
		}

		private void UpdatePnlRelatedFields(string traderId)
		{
			// Execution events only enqueue the trader; the row is refreshed when the queue hands
			// a batch to CheckUpdatesLoop.
			_stsUpdateQueue.Enqueue(traderId);
		}

		void IUserListControlViewModelBg.OnLinkableExecutionQueryServicePositionUnrealizedChanged(object sender,
			PositionUnrealizedChangedEventArgs e)
		{
			// Here the market is derived from the symbol, whereas positions and orders carry it
			// directly.
			if (e.Unrealized.Symbol.GetMarket() != _selectedMarket) return;
			UpdatePnlRelatedFields(e.Unrealized.TraderId);
		}

		void IUserListControlViewModelBg.OnLinkableExecutionQueryServicePositionChanged(object sender, PositionChangedEventArgs e)
		{
			if (e.Position.Market != _selectedMarket) return;
			UpdatePnlRelatedFields(e.Position.TraderId);
		}

		void IUserListControlViewModelBg.OnLinkableExecutionQueryServiceOrderUpdated(object sender, OrderUpdatedEventArgs e)
		{
			if (e.Order.Market != _selectedMarket) return;
			UpdatePnlRelatedFields(e.Order.TraderId);
		}

		void IUserListControlViewModelUI.SetFilter(Predicate<object> filter)
		{
			UserListView.Filter = filter;
			// Refresh runs the new predicate again over every row.
			UserListView.Refresh();
		}

		private Predicate<object> GetFilter()
		{
			// The managed-user lookup runs once per predicate, and its result, possibly null, is
			// captured as a lowercased set. The flags and _filter are read from the fields each
			// time a row is tested, because the lambda captures this.
			var users = _usersProvider.FindManagedUsers(_filter);
			var managedUsersLoweredLogins = users == null ? null : new HashSet<string>(users.Select(u => u.ToLowerInvariant()));
            
			return (obj) => ((UserListRow) obj).IsVisible(managedUsersLoweredLogins, _showAutoflatProblemsOnly,
				_showBadRiskRatioOnly, _showCloseOnly, _filter);
		}

		void IUserListControlViewModelBg.AddOrUpdateRow(string traderId, MajorMarkets market,
			TraderRiskStatus? riskStatus, UserRole? role)
		{
			if (market != SelectedMarket) return;  // This row should be processed when market is selected
			// Lowering makes ids from different sources, such as sts.TraderName or a user login,
			// map to the same dictionary key.
			traderId = traderId.ToLowerInvariant();

			var parameters = _alteRorParametersProvider.FindParameters(traderId, market);

			if (parameters == null) return; // The parameters should be either in provider or in state machine. 
			// Participant might not be supervised on selected market, And we don't want to see him in this list.
			var nativeAccountIdParameters = _nativeAccountIdParametersProvider.FindParameters(traderId, market);
			var balance = FindBalance(traderId);
			// The trader state may be null, and the row is then created or updated without it.
			var sts = _segmentTraderStateReusableFactory.Find(traderId, market.ToTradingMarket(_tradingModeIdentity.TradingMode));

			UserListRow row;
			// A new row is built from all current data, added through _uiResolver and subscribed
			// for risk status once. The riskStatus argument is not applied on this path.
			if (!_rowsDictionary.TryGetValue(traderId, out row))
			{

				row = UserListRow.Create(traderId, role, parameters, balance, sts, nativeAccountIdParameters);
					
				_rowsDictionary.Add(traderId, row);
				_uiResolver.AddRow(row);
                _riskStatusProvider.SubscribeOnTraderAndMarket(market, traderId, sts);
				
				return;
			}
            var anyFieldUpdated = false;
						
			// On an existing row only non-null values are applied, so a null role or risk status
			// keeps what the row already has.
			if (role != null)
			{
				row.Role = role;
                anyFieldUpdated = true;
			}
			
			if (parameters != null)
			{
				row.UpdateTradingParameters(parameters);
                anyFieldUpdated = true;
            }

            if (nativeAccountIdParameters != null)
            {
                row.UpdateNativeAccountIdParameters(nativeAccountIdParameters);
                anyFieldUpdated = true;
            }

			if (balance != null)
			{
				row.UpdateBalance(balance.Value);
				anyFieldUpdated = true;
			}

			if (sts != null)
			{
				row.UpdatePnl(sts);
                anyFieldUpdated = true;
            }

            if (riskStatus != null)
			{
				row.UpdateRiskStatus(riskStatus.Value);
                anyFieldUpdated = true;
            }
			// no any update with row (that could happen now)
            if (!anyFieldUpdated) return;

            row.Refresh();
		}

		void IUserListControlViewModelUI.AddRow(UserListRow row)
		{
			UserListRows.Add(row);
		}

		void IUserListControlViewModelUI.ClearItems()
		{
			UserListRows.Clear();
		}

		/// <summary>
		/// Only the Filter column reports an error, and only after a failed LoadUser; the message
		/// goes through Strings.T.
		/// </summary>
		string IDataErrorInfo.this[string columnName] => columnName == nameof(Filter) ? _loadUserFailed ? Strings.T("User not found") : null : null;

		/// <summary>
		/// No object-level error is ever reported.
		/// </summary>
		string IDataErrorInfo.Error => null;
	}
}
