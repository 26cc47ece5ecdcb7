/*
 * Drives the main window's title, collapse state and server status indicators from server, user
 * and trading-mode services, writing the results into MainFormModel. Server status events and
 * execution-server refreshes rebuild the model's statuses, fail descriptions and tooltips. Model
 * and settings changes re-raise the view-facing properties. The collapsed flag is mirrored between
 * a local field and the settings, and collapsing shrinks the window after saving its height so
 * that expanding can restore it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.MainForm.ServerStatus;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;
using Jalvivex.Risks.TraderState;
using SciChart.Charting.Common.Helpers;

namespace Jalvivex.ClientTerminal.Part.MainForm
{
	public class MainFormViewModel : SettingsAwareNotifyPropertyChangedViewModelBase<IMainFormSettingsFrontend>,
			IMainFormViewModelUI,
			IMainFormViewModelBg
	{
		private readonly string baseTitle = Strings.T("Jalvivex");
		private readonly MainFormModel model;
		private readonly IMainFormViewModelUI uiResolver;
		private readonly IMainFormViewModelBg backgroundResolver;
		private readonly IDisposable contextResolverHandle;

		private bool isCollapsed;
		private readonly ICommand toggleCollapsedCommand;

		private readonly IExecutionServerNamesProvider executionServerNamesProvider;
		private readonly IServersMultiplexor serversMultiplexer;
		private readonly ICurrentUserService currentUserService;
		private readonly ITradingModeIdentity tradingModeIdentity;
		private readonly IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider;

		public MainFormViewModel(
			IDispatcherProvider uiDispatcher,
			MainFormModel model,
			IServersMultiplexor serversMultiplexer, ICurrentUserService currentUserService,
			IGenericTraderStateProvider<IClientTraderState> segmentTraderStateProvider,
			IExecutionServerNamesProvider executionServerNamesProvider,
			ITradingModeIdentity tradingModeIdentity)
		{
			// The IMainFormViewModelUI methods are always reached through uiResolver, which comes
			// from context-resolution setup with the UI dispatcher. The returned handle must be
			// disposed to undo that setup.
			contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out uiResolver, out backgroundResolver);

			this.model = model;

			model.PropertyChanged += OnModelPropertyChanged;

			this.executionServerNamesProvider = executionServerNamesProvider;
			this.executionServerNamesProvider.ExecutionServersRefreshed += OnExecutionServerNamesProviderExecutionServersRefreshed;

			this.serversMultiplexer = serversMultiplexer;
			this.currentUserService = currentUserService;
			this.tradingModeIdentity = tradingModeIdentity;
			this.segmentTraderStateProvider = segmentTraderStateProvider;

			serversMultiplexer.ServerStatusChanged += OnAuthServiceServerStatusChanged;
			toggleCollapsedCommand = new ActionCommand(ToggleCollapsed);
			// Fills the view properties and the whole model once at construction, so the window
			// has values before any server event arrives.
			uiResolver.UpdateProperties();
			uiResolver.UpdateModel();
		}

		/// <summary>
		/// Removes the same three handlers added in the constructor, then releases the context
		/// resolution, and only then the base.
		/// </summary>
		public override void Dispose()
		{
			model.PropertyChanged -= OnModelPropertyChanged;
			executionServerNamesProvider.ExecutionServersRefreshed -= OnExecutionServerNamesProviderExecutionServersRefreshed;
			serversMultiplexer.ServerStatusChanged -= OnAuthServiceServerStatusChanged;
			contextResolverHandle.Dispose();
			base.Dispose();
		}

		public virtual MainFormModel Model => model;

		public virtual ICommand ToggleCollapsedCommand => toggleCollapsedCommand;

		public bool IsCollapsed => isCollapsed;

		/// <summary>
		/// Example: with CurrentUser "login - REAL", the title is "login - REAL - " followed by the
		/// translated base title.
		/// </summary>
		public string Title => Model.CurrentUser + " - " + baseTitle;

		/// <summary>
		/// The indicator needs both flags, which UpdateModel sets only while a current user is
		/// found.
		/// </summary>
		public bool IsChallengeServerIndicatorVisible => Model.IsCurrentUserManager && Model.IsDemoSession;

		public static MainFormViewModel Create(IDispatcherProvider uiDispatcher)
		{
			// Builds the instance through the proxy creator over both the UI and background
			// interfaces, with dependencies resolved there rather than passed by the caller.
			return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<MainFormViewModel, IMainFormViewModelUI, IMainFormViewModelBg>(uiDispatcher);
		}

		private void OnExecutionServerNamesProviderExecutionServersRefreshed(object sender, EventArgs e)
		{
			uiResolver.UpdateExecutionServerToolTip();
		}

		private void OnAuthServiceServerStatusChanged(object sender, ServerStatusChangedArgs e)
		{
			uiResolver.UpdateModel();
		}

		void IMainFormViewModelUI.UpdateExecutionServerToolTip()
		{
			// Lazy projection: markets are looked up per server only when GetCumulativeTooltip
			// joins the list.
			var tooltipList = serversMultiplexer.ExecutionServerInfos.Select(info =>
			{
				var markets = executionServerNamesProvider.GetMarkets(info.ServerLogin);
				return new ExecutionServerStatusTooltip(info, markets);
			});

			model.ExecutionServerTooltip = GetCumulativeTooltip(tooltipList, Strings.T("No execution servers received."));
		}

		/// <summary>
		/// Sums open orders and positions over every trader state for the current login, and sets
		/// warning when either total is above zero. Example: 2 orders and 0 positions give "You
		/// still have:", a line with 2 and the declined word for orders, a blank line, then the
		/// exit question, with warning true. With nothing open, only the question is returned and
		/// warning is false.
		/// </summary>
		public string GetExitMessageText(out bool warning)
		{
			var text = string.Empty;
			var openOrders = 0;
			var openPositions = 0;

			foreach (var traderState in segmentTraderStateProvider.GetAllByUserId(currentUserService.FindLoginSync()))
			{
				openOrders += traderState.GetOpenOrdersCount();
				openPositions += traderState.GetOpenPositionsCount(false);
			}

			// Both counts are summed, so one open order or one open position is enough to raise
			// the warning.
			warning = (openOrders + openPositions) > 0;

			if (warning)
			{
				text += Strings.T("You still have:\r\n");

				if (openOrders > 0)
				{
					var ordersString = Strings.Declense(openOrders, Strings.T("open order"), Strings.T("open orders[sing]"), Strings.T("open orders[plu]"));
					text += $"{openOrders} {ordersString}\r\n";
				}

				if (openPositions > 0)
				{
					var positionsString = Strings.Declense(openPositions, Strings.T("open position"), Strings.T("open positions[sing]"), Strings.T("open positions[plu]"));
					text += $"{openPositions} {positionsString}\r\n";
				}

				text += "\r\n";
			}

			text += Strings.T("Do you really want to exit?");
			return text;
		}

		private string GetCumulativeTooltip(IEnumerable<NamedServerStatusTooltip> tooltips, string noServersTooltip)
		{
			// The result is empty when there are no tooltips or every one renders as empty text;
			// in both cases the fallback text is returned instead.
			var allTooltip = string.Join(Environment.NewLine, tooltips.Select(tooltip => tooltip.ToString()));

			if (!string.IsNullOrEmpty(allTooltip))
			{
				return allTooltip;
			}

			return noServersTooltip;
		}

		/// <summary>
		/// Copies status, tooltip and translated fail description for the data, execution,
		/// server-manager, filter and messaging servers. The execution tooltip is rebuilt last,
		/// through UpdateExecutionServerToolTip.
		/// </summary>
		void IMainFormViewModelUI.UpdateModel()
		{
			model.DataServerStatus = serversMultiplexer.DataServerStatus;
			var tooltipList = serversMultiplexer.DataServerInfos.Select(info => new DataServerStatusTooltip(info));
			model.DataServerTooltip = GetCumulativeTooltip(tooltipList, Strings.T("No data servers received."));
			model.DataServerFailDescription = Strings.TMessage(serversMultiplexer.DataServerFailDescription);

			model.ExecutionServerStatus = serversMultiplexer.ExecutionServerStatus;

			model.ExecutionServerFailDescription = Strings.TMessage(serversMultiplexer.ExecutionServerFailDescription);

			model.ServerManagerStatus = serversMultiplexer.ServerManagerStatus;
			model.ServerManagerTooltip = new ServerStatusTooltip(Strings.T("ServerManager"), serversMultiplexer.ServerManagerInfo, serversMultiplexer.ServerManagerStatus).ToString();
			model.ServerManagerFailDescription = Strings.TMessage(serversMultiplexer.ServerManagerFailDescription);

			model.FilterServerStatus = serversMultiplexer.FilterServerStatus;
			model.FilterServerTooltip = new ServerStatusTooltip(Strings.T("FilterServer"), serversMultiplexer.FilterServerInfo, serversMultiplexer.FilterServerStatus).ToString();
			model.FilterServerFailDescription = Strings.TMessage(serversMultiplexer.FilterServerFailDescription);

			model.MessagingServerStatus = serversMultiplexer.MessagingServerStatus;
			model.MessagingServerTooltip = new ServerStatusTooltip(Strings.T("MessagingServer"), serversMultiplexer.MessagingServerInfo, serversMultiplexer.MessagingServerStatus).ToString();
			model.MessagingServerFailDescription = Strings.TMessage(serversMultiplexer.MessagingServerFailDescription);

			// With no current user, the user name, manager and demo flags keep their previous
			// values instead of being cleared.
			if (currentUserService.FindCurrentUserSync() != null)
			{
				model.CurrentUser = GetCurrentUserString();

				model.IsCurrentUserManager = currentUserService.IsManagerOrFailSync();
				model.IsDemoSession = tradingModeIdentity.TradingMode == TradingMode.Simulation;
			}

			uiResolver.UpdateExecutionServerToolTip();
		}

		protected virtual string GetCurrentUserString()
		{
			return (currentUserService.FindLoginSync() ?? Strings.T("Unauthorized")) + " - " +
				   (tradingModeIdentity.TradingMode == TradingMode.Simulation ? "SIMULATION" : "REAL");
		}

		protected override void ApplySettings(IMainFormSettingsFrontend oldSettings, IMainFormSettingsFrontend newSettings)
		{
			// Takes the collapse state straight from the new settings without resizing the window,
			// because the stored height already matches that state.
			isCollapsed = newSettings.IsCollapsed;
			uiResolver.UpdateProperties();
		}

		private void ToggleCollapsed()
		{
			// Without settings there is nowhere to save the height or the flag, so the toggle does
			// nothing.
			if (Settings == null)
			{
				return;
			}

			if (isCollapsed)
			{
				Expand();
			}
			else
			{
				Collapse();
			}
		}

		private void Collapse()
		{
			if (isCollapsed)
			{
				return;
			}

			// The field is updated before Settings.IsCollapsed. If that write comes back as a
			// settings change, OnSettingsPropertyChanged sees equal values and returns instead of
			// toggling again.
			isCollapsed = true;

			Settings.IsCollapsed = true;
			
			// Saves the current height before it is replaced by the fixed collapsed height of 80.
			// Swapping these lines would store 80 and make Expand restore the collapsed size.
			Settings.ExpandedHeight = Settings.WindowSettings.Height;
			
			Settings.WindowSettings.Height = 80;
			
			uiResolver.UpdateProperties();
		}

		private void Expand()
		{
			if (!isCollapsed)
			{
				return;
			}

			isCollapsed = false;

			Settings.IsCollapsed = false;
			
			// Restores the height saved by Collapse, or the parent's or default value if this
			// level never stored one.
			Settings.WindowSettings.Height = Settings.ExpandedHeight;

			uiResolver.UpdateProperties();
		}

		protected override void OnSettingsPropertyChanged(IMainFormSettingsFrontend settings, string propertyName)
		{
			// Every settings change refreshes the view properties. Only an IsCollapsed change that
			// disagrees with the local field also triggers a resize.
			uiResolver.UpdateProperties();

			if (propertyName != Property.NameOf(() => IsCollapsed))
			{
				return;
			}

			if (settings.IsCollapsed == isCollapsed)
			{
				return;
			}

			ToggleCollapsed();
		}

		void IMainFormViewModelUI.UpdateProperties()
		{
			// Title and the indicator derive from the model, and IsCollapsed from the local field,
			// so all three are re-raised together.
			RaisePropertyChanged(() => Title);
			RaisePropertyChanged(() => IsCollapsed);

			RaisePropertyChanged(() => IsChallengeServerIndicatorVisible);
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any model property change refreshes all three view properties, whichever property
			// changed.
			uiResolver.UpdateProperties();
		}
	}
}
