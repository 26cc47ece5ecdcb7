/*
 * Connects the hosting form to the edit control's view model. SetInitialParameters passes the
 * trader id and market to the view model's Initialize. HandleViewDestroyed disposes that view
 * model, which ends its event subscription.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditControl
{
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.Config.Enums;

    public class TraderParametersEditControlPresenter : IDisposablePresenter
    {
        private readonly TraderParametersEditControlView view;

        public TraderParametersEditControlPresenter(TraderParametersEditControlView view)
        {
            this.view = view;
        }

        public void HandleViewDestroyed()
        {
            this.view.ViewModel.Dispose();
        }

        public void SetInitialParameters(string traderId, MajorMarkets market)
        {
            this.view.ViewModel.Initialize(traderId, market);
        }
    }
}
