/*
 * Connects the alerts history view to its storage: construction starts the view model's initial
 * load from storage, settings changes are forwarded to the view model, and destroying the view
 * disposes it.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
	public class AlertsHistoryControlPresenter : IDisposablePresenter
	{
		private readonly IAlertsHistoryControlView _view;

		public AlertsHistoryControlPresenter(IAlertsHistoryControlView view, IAlertsHistoryStorage historyStorage)
		{
			_view = view;
			_view.ViewModel.InitialLoad(historyStorage);
		}

		public void HandleViewDestroyed()
		{
			_view.Dispose();
		}

		public void ApplySettings(IAlertsTabControlSettingsFrontend newSettings)
		{
			_view.ViewModel.ApplySettings(newSettings);
		}
	}
}
