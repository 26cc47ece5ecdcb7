/*
 * Drives one position row by keeping a PositionRow model and a SizesPricesFormatter. It fills the
 * model from the trader state found for the row's segment, market and login, then keeps it current
 * from position, unrealized, link and reset events. HandleLoaded subscribes to the execution and
 * reset services and starts settings forwarding. HandleViewDestroyed removes those subscriptions,
 * disposes the settings applier, cancels the quote subscription and detaches the view. SetLink
 * points the row at a new ticker and segment, and quotes for that ticker plus settings changes are
 * pushed into the formatter.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.TraderState;
using NLog;
using NLog.Fluent;

namespace Jalvivex.ClientTerminal.Part.PositionRowControl
{
	public class PositionRowControlPresenter :	

		IDisposablePresenter, ICommonRowControlObserver, ISettingsAware<IPositionRowControlSettingsFrontend>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly IPositionRowControlView view;
		private readonly ILevel1PushProvider dataService;
		private readonly ILinkableExecutionQueryService executionQueryService;
		private readonly ICurrentUserService currentUserService;
		private readonly IGenericTraderStateProvider<Jalvivex.ClientApi.Exec.State.IClientTraderState> segmentTraderStateProvider;
		private readonly IResetExecutionService resetExecutionService;
		/// <summary>
		/// Handle of the Level 1 quote subscription opened by SetLink; it is disposed on each
		/// relink and when the view is destroyed.
		/// </summary>
		private IDisposable disposableObject;

		private readonly ExtendedDeferredSettingsApplier<IPositionRowControlSettingsFrontend> settingsApplier;

		/// <summary>
		/// One formatter instance is shared with the model and later updated by quotes and by the
		/// three formatting settings.
		/// </summary>
		private readonly SizesPricesFormatter formatter = new SizesPricesFormatter(false);
		private readonly PositionRow model;

		public PositionRowControlPresenter(IPositionRowControlView view, 
													ILevel1PushProvider dataService, 
													ILinkableExecutionQueryService executionQueryService,
													ICurrentUserService currentUserService,
													IGenericTraderStateProvider<Jalvivex.ClientApi.Exec.State.IClientTraderState> segmentTraderStateProvider,
													IActivator activator,
													IResetExecutionService resetExecutionService)
		{
			// The model is created with the same formatter that OnLevel1Quote and the settings
			// handlers change afterwards.
			model = PositionRow.Create(formatter);
			this.view = view;
			this.dataService = dataService;
			this.executionQueryService = executionQueryService;
			this.currentUserService = currentUserService;
			this.segmentTraderStateProvider = segmentTraderStateProvider;
			this.resetExecutionService = resetExecutionService;

			view.Attach(this, model, activator);

			// Whole settings objects go to ApplySettings and single changed properties go to
			// OnSettingsPropertyChanged.
			settingsApplier =
				new ExtendedDeferredSettingsApplier<IPositionRowControlSettingsFrontend>(ApplySettings,
																						 OnSettingsPropertyChanged,
																						 null);
		}

		public void HandleLoaded()
		{
			// These four handlers are removed one for one in HandleViewDestroyed; calling
			// HandleLoaded twice without it would attach each handler twice.
			executionQueryService.PositionChanged += OnExecutionQueryServicePositionChanged;
			resetExecutionService.ExecutionReset += OnResetExecutionServiceExecutionQueryReset;
			executionQueryService.PositionUnrealizedChanged += OnExecutionQueryServicePositionUnrealizedChanged;
			executionQueryService.LinkChanged += OnExecutionQueryServiceLinkChanged;

			settingsApplier.StartForwarding();
		}

		private void OnExecutionQueryServiceLinkChanged(object sender, LinkChangedEventArgs<string> e)
		{
			// The trader-state lookup uses the linked login, so a link change reloads the position
			// for the new trader.
			UpdatePositionRelatedProperties();
		}

		private void OnExecutionQueryServicePositionUnrealizedChanged(object sender, PositionUnrealizedChangedEventArgs e)
		{
			// Events for another ticker, or for the same ticker in another segment, are ignored.
			if (e.Unrealized.Symbol != model.Ticker || e.Unrealized.SegmentId != model.SegmentId)
			{
				return;
			}

			model.SetUnrealizedData(e.Unrealized);
		}

		public void HandleViewDestroyed()
		{
			executionQueryService.PositionChanged -= OnExecutionQueryServicePositionChanged;
			resetExecutionService.ExecutionReset -= OnResetExecutionServiceExecutionQueryReset;
			executionQueryService.PositionUnrealizedChanged -= OnExecutionQueryServicePositionUnrealizedChanged;
			executionQueryService.LinkChanged -= OnExecutionQueryServiceLinkChanged;
			settingsApplier.Dispose();
			CancelL1QSubscription();
			view.Detach();
		}

		/// <summary>
		/// Retargets the row: it drops the old quote subscription, resets the model and sets
		/// ticker, segment and market. Only a valid link then subscribes to quotes and loads the
		/// current position.
		/// </summary>
		public void SetLink(LinkInfo newLink, Guid segmentId)
		{
			CancelL1QSubscription();

			model.Reset();
			model.Ticker = newLink.Ticker;
			model.SegmentId = segmentId;

			// The market derived from the ticker is part of the trader-state key and is compared
			// against reset events.
			model.Market = SymbolUtils.GetMarket(newLink.Ticker);

			// For an invalid link the model stays reset with only ticker, segment and market set,
			// and no quote subscription is opened.
			if (!newLink.IsValid())
			{
				return;
			}

			disposableObject = dataService.FindLevel1Quote(newLink.Ticker, OnLevel1Quote);
			UpdatePositionRelatedProperties();
		}

		private void UpdatePositionRelatedProperties()
		{
			// The key is segment, market and login; the login is the linked trader, or the current
			// user's login when there is no link.
			var composedSegmentMarketAndLogin = new SegmentMarketAndLogin(model.SegmentId, model.Market,
																		  executionQueryService.Link ?? currentUserService.GetLoginOrFailSync());
			var traderState = segmentTraderStateProvider.Find(composedSegmentMarketAndLogin);

			// With no trader state the problem is logged at Info level and the model keeps its
			// current values.
			if (traderState == null)
			{
				logger.Info("TraderState is null! Can not work with it!");
				return;
			}

			IReadonlyPosition position = traderState.FindPosition(model.Ticker);

			// A ticker with no position leaves the model as it is, e.g. freshly reset after
			// SetLink.
			if (position == null)
			{
				return;
			}

			PositionUnrealized v = traderState.GetPositionUnrealizedValues(model.Ticker);

			SetPosition(position, v);
		}

		private void CancelL1QSubscription()
		{
			// Null-conditional because there is no subscription before the first valid SetLink.
			disposableObject?.Dispose();
		}

		private void OnLevel1Quote(string symbol, Level1Quote quote)
		{
			// Quotes for any symbol other than the current ticker do not touch the formatter.
			if (model.Ticker != symbol)
			{
				return;
			}

			formatter.UpdateBy(quote);
		}

		private void SetPosition(IReadonlyPosition position, PositionUnrealized unrealizedValues)
		{
			// Realized data from the position is set before the unrealized values.
			model.SetRealizedData(position);
			model.SetUnrealizedData(unrealizedValues);
		}

		private void OnExecutionQueryServicePositionChanged(object sender, PositionChangedEventArgs e)
		{
			if (e.Position.Symbol != model.Ticker || e.Position.SegmentId != model.SegmentId)
			{
				return;
			}

			SetPosition(e.Position, e.UnrealizedValues);
		}

		private void OnResetExecutionServiceExecutionQueryReset(object sender, ExecutionResetEventArgs e)
		{
			// A reset only clears this row when it is for the same market and the linked trader is
			// among the reset ids. Ids are compared in lower case. With no link the current user's
			// login is used.
			if (e.Market != model.Market
				|| !e.LoweredTraderIds.Contains((executionQueryService.Link ?? currentUserService.GetLoginOrFailSync())?.ToLowerInvariant()))
			{
				return;
			}

			model.Reset();
		}

		/// <summary>
		/// A full apply updates the view first, then copies all three formatting options from the
		/// new settings into the formatter.
		/// </summary>
		private void ApplySettings(IPositionRowControlSettingsFrontend oldSettings,
								   IPositionRowControlSettingsFrontend newSettings)
		{
			view.ApplySettings(newSettings);

			OnSizeUnitsSettingChanged(newSettings);
			OnShowFractionalLotsSettingChanged(newSettings);
			OnShowLotPriceSettingChanged(newSettings);
		}

		private void OnSettingsPropertyChanged(IPositionRowControlSettingsFrontend settings, string propertyName)
		{
			// Only these three property names are handled, each returning after its match; any
			// other name is ignored.
			if (propertyName == Property.NameOf(() => settings.SizeUnits))
			{
				OnSizeUnitsSettingChanged(settings);
				return;
			}
			if (propertyName == Property.NameOf(() => settings.ShowFractionalLots))
			{
				OnShowFractionalLotsSettingChanged(settings);
				return;
			}
			if (propertyName == Property.NameOf(() => settings.ShowLotPrice))
			{
				OnShowLotPriceSettingChanged(settings);
			}
		}

		private void OnSizeUnitsSettingChanged(IPositionRowControlSettings settings)
		{
			formatter.SizeUnits = settings.SizeUnits;
		}

		private void OnShowFractionalLotsSettingChanged(IPositionRowControlSettings settings)
		{
			formatter.ShowFractionalLots = settings.ShowFractionalLots;
		}

		private void OnShowLotPriceSettingChanged(IPositionRowControlSettings settings)
		{
			formatter.ShowLotPrice = settings.ShowLotPrice;
		}

		#region ISettingsAware<IPositionRowControlSettingsFrontend> Members

		/// <summary>
		/// The non-generic interface member returns the same applier as the typed property.
		/// </summary>
		ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;
		public ISettingsApplier<IPositionRowControlSettingsFrontend> SettingsApplier => settingsApplier;
		#endregion
	}
}
