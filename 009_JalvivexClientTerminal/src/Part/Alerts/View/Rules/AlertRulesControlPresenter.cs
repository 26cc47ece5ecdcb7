/*
 * Links a rules view to its view model. The constructor starts the view model's initial load with
 * the storage and both providers, so the view's ViewModel must exist when the presenter is built.
 * ApplySettings passes settings straight through, and HandleViewDestroyed disposes the view.
 */
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    public class AlertRulesControlPresenter : IDisposablePresenter
    {
        private readonly IAlertRulesControlView _view;

        public AlertRulesControlPresenter(IAlertRulesControlView view, IAlertRulesStorage rulesStorage, IAlertRulesProvider rulesProvider, IAlertEventsProvider eventsProvider)
        {
            _view = view;
            _view.ViewModel.InitialLoad(rulesStorage, rulesProvider, eventsProvider);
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
