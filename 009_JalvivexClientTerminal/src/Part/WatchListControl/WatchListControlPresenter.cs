/*
 * Connects a watch list view to its view model. The constructor registers this presenter with the
 * view, hands the data, symbol, filter, borrow, user and trading-mode services to the view model,
 * and then builds the settings applier around ApplySettings. Settings forwarding starts only when
 * HandleViewLoaded calls StartForwarding. Symbol selection and ticker additions pass straight to
 * the view model, and HandleViewDestroyed disposes the view.
 */
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
	public class WatchListControlPresenter : IWatchListControlObserver, ISettingsAware<IWatchListSettingsFrontend>, IDisposablePresenter
	{
		private readonly SimpleDeferredSettingsApplier<IWatchListSettingsFrontend> settingsApplier;
		private readonly IWatchListControlView view;

		public WatchListControlPresenter(IWatchListControlView view,
			IDataService dataService,
			ISymbolsService symbolsService, 
			IFilterService filterService,
			IEasyToBorrowService easyToBorrowService,
			ICurrentUserService currentUserService,
			ITradingModeIdentity tradingModeIdentity)
		{
			this.view = view;
			view.Attach(this);
			// view.ViewModel must already exist by the time the presenter is constructed.
			view.ViewModel.Attach(dataService, symbolsService, filterService, easyToBorrowService, currentUserService, tradingModeIdentity);

			settingsApplier = new SimpleDeferredSettingsApplier<IWatchListSettingsFrontend>(ApplySettings);
		}

		private void ApplySettings(IWatchListSettingsFrontend oldSettings, IWatchListSettingsFrontend newSettings)
		{
			// Only the new settings reach the view model; the old ones are ignored.
			view.ViewModel.ApplySettings(newSettings);
		}

		public void HandleViewDestroyed()
		{
			view.Dispose();
		}

		public string GetSelectedSymbol()
		{
			return view.ViewModel.GetSelectedSymbol();
		}

		public void SetSelectedSymbolTo(string symbol)
		{
			view.ViewModel.SetTickerSelection(symbol);
		}

		public void HandleViewLoaded()
		{
			settingsApplier.StartForwarding();
		}

		public void AddTicker(string newTicker)
		{
			view.ViewModel.AddTicker(newTicker);
		}
		/// <summary>
		/// The untyped and typed SettingsApplier properties both return the same applier instance.
		/// </summary>
		ISettingsApplier ISettingsAware.SettingsApplier { get { return settingsApplier; } }

		public ISettingsApplier<IWatchListSettingsFrontend> SettingsApplier { get { return settingsApplier; } }
	}
}
