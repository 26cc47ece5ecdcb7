/*
 * Presents the replace-order form. The constructor builds a ReplaceOrderControlPresenter for the
 * control embedded in the form and hooks the form's Closed event, so closing the window runs
 * HandleViewDestroyed, which passes the teardown on to that control presenter. ActivateView then
 * displays the form.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Part.ReplaceOrderControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderForm
{
    public class ReplaceOrderFormPresenter : IReplaceOrderFormObserver
    {
        private readonly IReplaceOrderFormView view;
        private readonly ReplaceOrderControlPresenter replaceOrderControlPresenter;

        public ReplaceOrderFormPresenter(IReplaceOrderFormView view, IExecutionService executionService,
            IReadonlyOrder order, ILevel1PushProvider provider)
        {
            this.view = view;
            // The Closed handler is the only link shown from the form back to this presenter.
            this.view.Closed += OnViewClosed;

            this.replaceOrderControlPresenter = new ReplaceOrderControlPresenter(this.view.GetReplaceOrderControl(), executionService, order, provider);
        }

        private void OnViewClosed(object sender, EventArgs e)
        {
            this.HandleViewDestroyed();
        }

        public void ActivateView()
        {
            this.view.Show();
        }

        public void HandleViewDestroyed()
        {
            this.replaceOrderControlPresenter.HandleViewDestroyed();
        }
    }
}
