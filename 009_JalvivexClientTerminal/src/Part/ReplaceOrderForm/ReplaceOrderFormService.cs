/*
 * Opens a replace-order window: each ShowReplaceOrderForm call builds a fresh view and presenter
 * for the given order and shows it, reusing the one level 1 push provider given at construction.
 */
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderForm
{
    public class ReplaceOrderFormService
    {
        private readonly ILevel1PushProvider provider;

        public ReplaceOrderFormService(ILevel1PushProvider provider)
        {
            this.provider = provider;
        }

        public void ShowReplaceOrderForm(IExecutionService executionService, IReadonlyOrder order)
        {
            var presenter = new ReplaceOrderFormPresenter(new ReplaceOrderFormView(),
                    executionService,
                    order,
                    provider
                );
            presenter.ActivateView();
        }
    }
}
