/*
 * Connects a view to the filter service and forwards terminal commands to the view's view model.
 * The constructor calls SetUp, which registers the view model as a filter listener, so the service
 * reaches the view model before any settings are applied. HandleViewDestroyed disposes the view
 * model, which cancels its subscriptions.
 */
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    public class NewHighNewLowControlPresenter : IDisposablePresenter
    {
        private readonly INewHighNewLowControlView view;

        public NewHighNewLowControlPresenter(INewHighNewLowControlView view, IFilterService filterService)
        {
            this.view = view;
            this.view.ViewModel.SetUp(filterService);
        }

        public void ApplySettings(INewHighNewLowControlSettingsFrontend newSettings)
        {
            view.ViewModel.ApplySettings(newSettings);
        }

        public void HandleViewDestroyed()
        {
            view.ViewModel.Dispose();
        }

        public void SetSelectedTickerTo(string symbol)
        {
            view.ViewModel.SetTicker(symbol);
        }

        public string GetCurrentSymbol()
        {
            return view.ViewModel.GetCurrentSymbol();
        }
    }
}
