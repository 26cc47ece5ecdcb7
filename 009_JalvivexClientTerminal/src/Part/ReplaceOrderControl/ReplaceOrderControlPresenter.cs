/*
 * Binds a replace-order control's view model to an execution service, the order being replaced and
 * a level 1 push provider, and releases it when the view is destroyed; the presenter keeps only
 * the view.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderControl
{
    public class ReplaceOrderControlPresenter : IDisposablePresenter
    {
        private readonly IReplaceOrderControlView replaceOrderControlView;

        public ReplaceOrderControlPresenter(IReplaceOrderControlView view,
            IExecutionService executionService, IReadonlyOrder order,
            ILevel1PushProvider provider)
        {
            replaceOrderControlView = view;
            view.ViewModel.Initialize(executionService, order, provider);
        }

        /// <summary>
        /// Called when view is destroyed
        /// </summary>
        public void HandleViewDestroyed()
        {
            this.replaceOrderControlView.ViewModel.Detach();
        }
    }
}
