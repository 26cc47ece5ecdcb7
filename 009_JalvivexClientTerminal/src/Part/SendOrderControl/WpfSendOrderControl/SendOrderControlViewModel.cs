/*
 * A view model for a WPF send-order panel that keeps its bindable state in step with a shared
 * SendOrderModel. Instances come from Create through a context-checking proxy. Init must run next:
 * it stores the services, subscribes to their events and fills the order-type, side, account and
 * destination lists. Model, account, borrow and link changes are routed through uiResolver to the
 * explicit interface handlers, which recompute the enabled flags, market, size unit, currency and
 * destinations. The buy and sell commands turn the model into a market order and notify the
 * observer. Ids of sent orders are remembered so that later execution updates for them surface as
 * Message, and Dispose undoes every subscription made in Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.Common.Utils;
using Jalvivex.Common.Utils.Extensions;
using Jalvivex.Common.Transport.Tcp.Messages.ManagerParams;
using Jalvivex.Config.Enums;
using Castle.Core;
using DisplayNameHelper = Jalvivex.ClientTerminal.Framework.DisplayNameHelper;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class SendOrderControlViewModel :
		AutoNotifyBaseClass, IDisposable,
		ISendOrderControlViewModelUI, ISendOrderControlViewModelBg, ISettingsAware<ISendOrderControlSettingsFrontend>
	{
		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Both resolvers are produced as out parameters by SetupContextResolution. Handlers call
		/// the explicit ISendOrderControlViewModelUI members through uiResolver rather than on
		/// this, so those calls go through that context resolution.
		/// </summary>
		private readonly ISendOrderControlViewModelUI uiResolver;
		private readonly ISendOrderControlViewModelBg backgroundResolver;
		private readonly IDisposable contextResolverHandle;
		private readonly ExtendedSettingsApplier<ISendOrderControlSettingsFrontend> settingsApplier;

		private readonly ICommand sendBuyOrderCommand;
		private readonly ICommand sendSellOrderCommand;

		private ISendOrderObserver _observer;
		private ICurrentUserService _currentUserService;
		private ILinkableExecutionQueryService _executionQueryService;
		private IDestinationsProvider _destinationsProvider;
		private IEasyToBorrowService _easyToBorrowService;

		/// <summary>
		/// The account in effect before the latest account refresh. It is null until the first
		/// refresh, and the observer receives it so it can react to the switch.
		/// </summary>
		private string _oldAccount;
		/// <summary>
		/// Only orders whose ids land here produce messages in OnExecutionQueryServiceOrderUpdated.
		/// A HashSet keeps repeated OrderSent events for one id harmless.
		/// </summary>
		private readonly ISet<string> sentOrders = new HashSet<string>();
		#region binding properties
		/// <summary>
		/// Stays USMARKET until HandleLinkChanged derives the market from the linked ticker.
		/// </summary>
		public virtual MajorMarkets Market { get; protected set; } = MajorMarkets.USMARKET;
		#endregion binding properties

		#region ctor & init

		protected SendOrderControlViewModel(IContextCheckingInterceptor uiContextChecker,
			IContextCheckingInterceptor backgroundContextChecker,
			IDispatcherProvider uiDispatcher)
		{
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);
			sendBuyOrderCommand = new SimpleDelegateCommand(delegate { SendBuyOrder(); });
			sendSellOrderCommand = new SimpleDelegateCommand(delegate { SendSellOrder(); });
			// The applier takes two callbacks: ApplySettings for a whole settings object and
			// OnSettingsPropertyChanged for a single changed property.
			settingsApplier = new ExtendedSettingsApplier<ISendOrderControlSettingsFrontend>(ApplySettings, OnSettingsPropertyChanged);
		}

		/// <summary>
		/// Removes the five handlers that Init attaches, then disposes the settings applier. The
		/// resolution handle is disposed last.
		/// </summary>
		public void Dispose()
		{
			Model.PropertyChanged -= OnModelPropertyChanged;
			_observer.OrderSent -= OnObserverOrderSent;
			_currentUserService.ManagerParametersChanged -= OnManagedUsersChanged;
			_executionQueryService.OrderUpdated -= OnExecutionQueryServiceOrderUpdated;
			_easyToBorrowService.EasyToBorrowChanged -= OnEasyToBorrowServiceEasyToBorrowChanged;
			settingsApplier.Dispose();
			contextResolverHandle.Dispose();
		}

		/// <summary>
		/// The constructor is protected, so instances are built by the proxy creator, which wraps
		/// the type in its UI and background interfaces.
		/// </summary>
		public static SendOrderControlViewModel Create(IDispatcherProvider uiDispatcher)
		{
			return ContextCheckingProxyCreator.Instance.Create<SendOrderControlViewModel, ISendOrderControlViewModelUI, ISendOrderControlViewModelBg>(uiDispatcher);
		}

		/// <summary>
		/// Order matters here. The observer and the services are stored before
		/// HandleAccountChanged, which uses them. Model.PropertyChanged is subscribed only after
		/// that call, so its possible write of Model.Account does not re-enter the handler. Sides
		/// must exist before HandleLinkChanged adds or removes SellExempt.
		/// </summary>
		public void Init(ISendOrderObserver observer,
				SendOrderModel model,
				ICurrentUserService currentUserService,
				ILinkableExecutionQueryService executionQueryService,
				IDestinationsProvider destinationsProvider,
				IEasyToBorrowService easyToBorrowService)
		{
			_observer = observer;
			_currentUserService = currentUserService;
			_executionQueryService = executionQueryService;
			_currentUserService.ManagerParametersChanged += OnManagedUsersChanged;
			_destinationsProvider = destinationsProvider;
			_easyToBorrowService = easyToBorrowService;

			_executionQueryService.OrderUpdated += OnExecutionQueryServiceOrderUpdated;

			Model = model;
			HandleAccountChanged();

			Model.PropertyChanged += OnModelPropertyChanged;
			observer.OrderSent += OnObserverOrderSent;

			// The order-type list is every OrderType value except Last. If the cast yields null,
			// the list is empty.
			var orderTypes = Enum.GetValues(typeof(OrderType)) as OrderType[];
			if (orderTypes == null || orderTypes.Length == 0)
			{
				OrderTypes = new ObservableCollection<OrderType>();
			}
			else
			{
				OrderTypes = new ObservableCollection<OrderType>
					(orderTypes.Where(o => o != OrderType.Last));
			}

			var sides = Enum.GetValues(typeof(Side)) as Side[];
			if (sides == null || sides.Length == 0)
			{
				Sides = new ObservableCollection<Side>();
			}
			else
			{
				Sides = new ObservableCollection<Side>(sides);
			}
			uiResolver.HandleLinkChanged();
			uiResolver.HandleOrderTypeChanged();
			easyToBorrowService.EasyToBorrowChanged += OnEasyToBorrowServiceEasyToBorrowChanged;
		}

		/// <summary>
		/// The argument is ignored; the handler re-reads the manager parameters from the service
		/// when it recomputes the accounts.
		/// </summary>
		private void OnManagedUsersChanged(ImmutableManagerParameters managerParameters)
		{
			uiResolver.HandleAccountChanged();
		}

		private void OnEasyToBorrowServiceEasyToBorrowChanged(object sender, EventArgs eventArgs)
		{
			uiResolver.UpdateEasyToBorrow();
		}

		/// <summary>
		/// Only LinkInfo, OrderType and Account are handled. An account change also refreshes the
		/// borrow state, because that lookup is keyed by account.
		/// </summary>
		private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "LinkInfo":
					uiResolver.HandleLinkChanged();
					break;
				case "OrderType":
					uiResolver.HandleOrderTypeChanged();
					break;
				case "Account":
					uiResolver.HandleAccountChanged();
					uiResolver.UpdateEasyToBorrow();
					break;
			}
		}
		#endregion

		#region binding-oriented properties
		/// <summary>
		/// These properties are virtual with protected setters so that the Castle interceptor named
		/// on the class can wrap them.
		/// </summary>
		public virtual SendOrderMessage Message { get; protected set; }
		public virtual BorrowState? Borrow { get; protected set; }
		public virtual SendOrderModel Model { get; protected set; }
		public virtual ObservableCollection<Side> Sides { get; protected set; }
		public virtual ObservableCollection<string> Destinations { get; protected set; }
		public virtual ObservableCollection<string> Accounts { get; protected set; }
		public virtual ObservableCollection<OrderType> OrderTypes { get; protected set; }
		public virtual bool IsPriceEnabled { get; protected set; }
		public virtual bool IsStopPriceEnabled { get; protected set; }
		public virtual bool IsDestinationEnabled { get; protected set; }
		public virtual bool IsAccountEnabled { get; protected set; }
		public virtual GridLength TitlesRowHeight { get; protected set; }
		public virtual GridLength OrderControlsRowsHeight { get; protected set; }
		public virtual SizeUnits CurrentSizeUnit { get; protected set; }
		public virtual string CurrentSizeUnitString { get; protected set; }
		public virtual Currencies CurrentCurrency { get; protected set; }
		public virtual string DescriptionSizeUnit { get; protected set; }
		public virtual string CurrentDefaultDestination { get; protected set; }

		public ICommand SendBuyOrderCommand { get { return sendBuyOrderCommand; } }
		public ICommand SendSellOrderCommand { get { return sendSellOrderCommand; } }

		/// <summary>
		/// A non-empty OrderId is only recorded; the message appears later from the execution
		/// update. Without an id, RejectMessage is shown as an error. If both are empty, nothing
		/// happens.
		/// </summary>
		private void OnObserverOrderSent(object sender, SendOrderEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.OrderId))
			{
				sentOrders.Add(e.OrderId);
			}
			else
			{
				if (!string.IsNullOrEmpty(e.RejectMessage))
				{
					SetMessage(e.RejectMessage, SendOrderMessageLevel.Error);
				}
			}
		}

		/// <summary>
		/// Updates for orders not sent through this control are dropped. A status other than
		/// Rejected yields a status line built from the side, type, status and reject text, such as
		/// "Order Buy Limit Filled". A rejection prefers the server's RejectMessage and falls back
		/// to the display name of RejectReason.
		/// </summary>
		private void OnExecutionQueryServiceOrderUpdated(object sender, OrderUpdatedEventArgs e)
		{
			var order = e.Order;
			if (!sentOrders.Contains(order.Id)) return;

			if (order.Status != OrderStatus.Rejected)
			{
				SetMessage(
					Strings.T("Order {0} {1} {2} {3}",
						DisplayNameHelper.GetEnumValueDisplayName(order.Side),
						DisplayNameHelper.GetEnumValueDisplayName(order.OrderType),
						DisplayNameHelper.GetEnumValueDisplayName(order.Status),
						Strings.TMessage(order.RejectMessage)),
					SendOrderMessageLevel.OrderUpdate);
			}
			else
			{
				SetMessage(
					Strings.T("Order rejected by server: {0}",
						LocalizedString.IsNullOrEmpty(order.RejectMessage) ?
							DisplayNameHelper.GetEnumValueDisplayName(order.RejectReason) : Strings.TMessage(order.RejectMessage)),
					SendOrderMessageLevel.Error);
			}
		}

		private void SetMessage(string message, SendOrderMessageLevel level)
		{
			// Each call replaces the previous message, so only the latest one is shown.
			Message = new SendOrderMessage(message, level);
		}

		/// <summary>
		/// With no linked instrument, Borrow is null. Otherwise it is looked up by ticker, account
		/// and the segment id read through the model's IOrderParametersInfo interface.
		/// </summary>
		void ISendOrderControlViewModelUI.UpdateEasyToBorrow()
		{
			if (Model.LinkInfo != PartialLinkInfo.Empty)
			{
				Borrow = _easyToBorrowService.FindBorrowState(Model.LinkInfo.Ticker, Model.Account, ((IOrderParametersInfo)Model).SegmentId);
			}
			else
			{
				Borrow = null;
			}
		}

		/// <summary>
		/// выполнить действие в контексте ресолвера интерфейса
		/// </summary>
		public void DoActionInResolver(Action action)
		{
			uiResolver.DoActionInResolver(action);
		}

		void ISendOrderControlViewModelUI.DoActionInResolver(Action action)
		{
			// This runs the action directly. Any switch of context comes from the public overload
			// calling through uiResolver.
			action();
		}

		public virtual void HandleAccountChanged()
		{
			// Accounts are handled first because SetAccountRelatedProperties may assign
			// Model.Account, which the destination step then reads.
			SetAccountRelatedProperties();
			SetDestinationRelatedProperties();
		}

		private void SetAccountRelatedProperties()
		{
			// A manager sees the managed users sorted by length, shortest first; for example
			// "AB","A" becomes "A","AB". Missing parameters or a missing user list give an empty
			// list, and any other user sees only their own login.
			if (_currentUserService.IsManagerSync())
			{
				var managerParameters = _currentUserService.FindManagerParameters();
				var managedUsers = managerParameters?.ManagedUsers?.OrderBy(x => x.Length);
				Accounts = new ObservableCollection<string>(managedUsers ?? Enumerable.Empty<string>());
			}
			else
			{
				Accounts = new ObservableCollection<string> {_currentUserService.GetLoginOrFailSync()};
			}

			// With exactly one account, that account is forced into the model and the selector is
			// locked. With none or several, the model's account is left as it is.
			if (Accounts.Count == 1)
			{
				if (Model.Account != Accounts[0])
				{
					Model.Account = Accounts[0];
				}

				IsAccountEnabled = false;
			}
			else
			{
				IsAccountEnabled = true;
			}

			// The observer must receive _oldAccount before it is overwritten with the new account.
			_executionQueryService.Link = Model.Account;
			_observer.HandleAccountChanged(_oldAccount);
			_oldAccount = Model.Account;
		}

		public void ChangeHeaderDisplayType(SendOrderControlHeaderDisplayType displayType)
		{
			// Any other enum value leaves both row heights unchanged.
			switch (displayType)
			{
				case SendOrderControlHeaderDisplayType.HideAll:
					TitlesRowHeight = new GridLength(0);
					OrderControlsRowsHeight = new GridLength(0);
					break;
				case SendOrderControlHeaderDisplayType.HideBarsTitles:
					TitlesRowHeight = new GridLength(0);
					OrderControlsRowsHeight = new GridLength(1, GridUnitType.Star);
					break;
				case SendOrderControlHeaderDisplayType.ShowAll:
					TitlesRowHeight = new GridLength(1, GridUnitType.Star);
					OrderControlsRowsHeight = new GridLength(1, GridUnitType.Star);
					break;
			}
		}

		void ISendOrderControlViewModelUI.HandleOrderTypeChanged()
		{
			// Pegged and limit types use only the price, Stop uses only the stop price, and
			// StopLimit uses both. Everything else, such as Market, uses neither.
			switch (Model.OrderType)
			{
				case OrderType.Limit:
				case OrderType.PegMidPoint:
				case OrderType.Pegged:
					IsPriceEnabled = true;
					IsStopPriceEnabled = false;
					break;
				case OrderType.Stop:
					IsPriceEnabled = false;
					IsStopPriceEnabled = true;
					break;
				case OrderType.StopLimit:
					IsPriceEnabled = true;
					IsStopPriceEnabled = true;
					break;
				default:
					IsPriceEnabled = false;
					IsStopPriceEnabled = false;
					break;
			}
		}
		
		/// <summary>
		/// Market is set before the size unit and currency, which read it. SellExempt is offered
		/// only on USMARKET; the Contains check prevents duplicates, and Remove does nothing if the
		/// value is absent. Destinations come last because they depend on the new Market.
		/// </summary>
		void ISendOrderControlViewModelUI.HandleLinkChanged()
		{
			Message = null;
			uiResolver.UpdateEasyToBorrow();

			var market = SymbolUtils.GetMarket(Model.LinkInfo.Ticker);
			Market = market;
			SetCurrentSizeUnit();
			SetCurrentCurrency();
			switch (market)
			{
				case MajorMarkets.USMARKET:
					if (!Sides.Contains(Side.SellExempt))
					{
						Sides.Add(Side.SellExempt);
					}
					break;
				default:
					Sides.Remove(Side.SellExempt);
					break;
			}

			SetDestinationRelatedProperties();
		}

		private void SetDestinationRelatedProperties()
		{
			// With no account there is nothing to look up, so the destination list and default
			// keep their previous values.
			if (string.IsNullOrEmpty(Model.Account))
			{
				return;
			}

			var destinations = GetDestinations();
			SetCurrentDefaultDestination(destinations);
			Destinations = new ObservableCollection<string>(destinations.TerminalDestinations);
			// A single destination is forced into the model and its selector is locked, as with
			// accounts.
			if (Destinations.Count == 1)
			{
				Model.Destination = Destinations[0];
				IsDestinationEnabled = false;
			}
			else
			{
				IsDestinationEnabled = true;
			}
		}

		private void SetCurrentCurrency()
		{
			// For MajorMarkets.Unknown the previous currency is kept.
			if (Market != MajorMarkets.Unknown)
			{
				CurrentCurrency = MarketsUtils.GetCurrency(Market);
			}
		}

		private Destinations GetDestinations()
		{
			// The provider result, which may be null, is passed as the first argument. The
			// terminal list falls back to the market's enum name; for example, an empty account on
			// UTEX gives ["UTEX"].
			var allowedDestinations = string.IsNullOrEmpty(Model.Account)
				? null
				: _destinationsProvider.GetDestinationsList(Model.Account, Market);
			var terminalDestinations = allowedDestinations ?? new[] {Market.ToString()};

			var destinations = new Destinations(allowedDestinations, terminalDestinations);

			return destinations;
		}

		/// <summary>
		/// On USMARKET the default is the upper-cased UsDefaultDestination from the settings.
		/// Without settings it is the first terminal destination, or failing that the first server
		/// destination. The chosen value must then appear in the terminal list. On other markets
		/// the default exists only when there is exactly one terminal destination.
		/// </summary>
		private void SetCurrentDefaultDestination(Destinations destinations)
		{
			string defaultDestination;

			if (Market == MajorMarkets.USMARKET)
			{
				if (this.GetSettings() == null)
				{
					defaultDestination =
						destinations.TerminalDestinations.FirstOrDefault() ?? destinations.ServerDestinations.FirstOrDefault();
				}
				else
				{
					defaultDestination = this.GetSettings().UsDefaultDestination.ToUpper();
				}
			}
			else
			{
				if (destinations.TerminalDestinations.Length == 1)
				{
					CurrentDefaultDestination = destinations.TerminalDestinations[0];
					return;
				}

				CurrentDefaultDestination = null;
				logger.Error("[SendOrderControlViewModel] There should be exactly one destination for market {0} (got {1}, Ticker={2})",
					Market, destinations.TerminalDestinations.Length, Model.LinkInfo.Ticker);
				return;
			}

			// Contains uses ordinal string equality, so the ToUpper above matters: "arca" in the
			// settings matches a list entry "ARCA".
			if (!destinations.TerminalDestinations.Contains(defaultDestination))
			{
				CurrentDefaultDestination = null;
				//to prevent log pollution cause situation when server returns list of destinations after this method invokes.
				if (destinations.ServerDestinations != null)
				{
					logger.Error("[SendOrderControlViewModel] There is no destination {0} for market {1}. Contains only {2}",
						defaultDestination, Market, destinations.TerminalDestinations.SafeJoin(", "));
				}
				else
				{
					logger.Debug(
						"[SendOrderControlViewModel] There is no destination {0} for market {1}. Contains only {2}. Awaiting of destinations list from Exe-server",
						defaultDestination, Market, destinations.TerminalDestinations.SafeJoin(", "));
				}
			}
			else
			{
				CurrentDefaultDestination = defaultDestination;
			}
		}

		private void SetCurrentSizeUnit()
		{
			// True selects Shares with the label "shares", while the description names the other
			// unit ("lots"). False gives the reverse: Lots, "lots", and the description "shares".
			var showSizeShare = GetShowSharesSetting();
			CurrentSizeUnit = showSizeShare ? SizeUnits.Shares : SizeUnits.Lots;
			DescriptionSizeUnit = showSizeShare ? Strings.T("lots") : Strings.T("shares");
			CurrentSizeUnitString = showSizeShare ? Strings.T("shares") : Strings.T("lots");
		}

		/// <summary>
		/// Markets other than USMARKET, UTEX and UTEXUSDT always show shares.
		/// </summary>
		private bool GetShowSharesSetting()
		{
			switch (Market)
			{
				case MajorMarkets.USMARKET:
					return this.GetSettings().UsShowSharesQuantityFields;
				case MajorMarkets.UTEX:
				case MajorMarkets.UTEXUSDT:
					return this.GetSettings().UtexShowSharesQuantityFields;
			}
			return true;
		}

		/// <summary>
		/// A full apply refreshes the header, the lot-price flag, the size unit and the default
		/// destination. It does not rebuild the destination list itself.
		/// </summary>
		private void ApplySettings(ISendOrderControlSettingsFrontend oldSettings,
			ISendOrderControlSettingsFrontend newSettings)
		{
			ChangeHeaderDisplayType(newSettings.HeaderDisplayType);
			UpdateShowLotPriceSetting(newSettings);
			SetCurrentSizeUnit();
			SetCurrentDefaultDestination(GetDestinations());
		}

		/// <summary>
		/// Properties not listed here are ignored.
		/// </summary>
		private void OnSettingsPropertyChanged(ISendOrderControlSettingsFrontend settings, string propertyName)
		{
			switch (propertyName)
			{
				case nameof(ISendOrderControlSettings.UsShowSharesQuantityFields):
				case nameof(ISendOrderControlSettings.UtexShowSharesQuantityFields):
					SetCurrentSizeUnit();
					break;
				case nameof(ISendOrderControlSettings.UsDefaultDestination):
					var destinations = GetDestinations();
					SetCurrentDefaultDestination(destinations);
					break;
				case nameof(ISendOrderControlSettings.ShowLotPrice):
					UpdateShowLotPriceSetting(settings);
					break;
				case nameof(ISendOrderControlSettings.HeaderDisplayType):
					ChangeHeaderDisplayType(settings.HeaderDisplayType);
					break;
			}
		}

		private void UpdateShowLotPriceSetting(ISendOrderControlSettingsFrontend settings)
		{
			Model.ShowLotPrice = settings.ShowLotPrice;
		}

		private void SendSellOrder()
		{
			PrepareMarketOrder(Side.Sell);
			_observer.OnOrderSendButtonClick();
		}

		private void SendBuyOrder()
		{
			PrepareMarketOrder(Side.Buy);
			_observer.OnOrderSendButtonClick();
		}

		/// <summary>
		/// This overwrites the type, side and destination on the shared model. The destination is
		/// null if no default destination was resolved.
		/// </summary>
		private void PrepareMarketOrder(Side side)
		{
			var model = Model;

			model.OrderType = OrderType.Market;
			model.Side = side;
			model.Destination = CurrentDefaultDestination;
		}

		#endregion

		
		#region settings

		/// <summary>
		/// The non-generic ISettingsAware view returns the same applier as the generic property.
		/// </summary>
		ISettingsApplier ISettingsAware.SettingsApplier { get { return SettingsApplier; } }

		public ISettingsApplier<ISendOrderControlSettingsFrontend> SettingsApplier { get { return settingsApplier; } }
		#endregion
	}
}
