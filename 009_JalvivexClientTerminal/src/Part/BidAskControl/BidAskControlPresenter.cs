/*
 * Connects a bid/ask view to its model and data service at construction, then forwards settings
 * changes to the view and detaches the view when it is destroyed.
 */
using Jalvivex.ClientTerminal.Framework.Manager;

namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    public class BidAskControlPresenter : IDisposablePresenter
    {
        private readonly IBidAskControlView view;

        public BidAskControlPresenter(BidAskControlModel model, IBidAskControlView view, Framework.Linkage.Data.ILinkDataService dataService)
        {
            this.view = view;

            view.Attach(model, dataService);
        }

        public void ApplySettings(IBidAskControlSettingsFrontend newSettings)
        {
            view.ApplySettings(newSettings);
        }

        public void HandleViewDestroyed()
        {
            // This reverses the Attach call made in the constructor.
            view.Detach();
        }
    }
}
