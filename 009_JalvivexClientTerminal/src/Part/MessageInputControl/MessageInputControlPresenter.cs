/*
 * Presenter for the message input control whose only task is disposing the view's view model once
 * the view is destroyed.
 */
using Jalvivex.ClientApi;
using Jalvivex.ClientTerminal.Framework.Manager;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.MessageInputControl
{
    public class MessageInputControlPresenter : IDisposablePresenter
    {
        private readonly MessageInputControlView view;

        public MessageInputControlPresenter(MessageInputControlView view)
        {
            this.view = view;
        }

        public void HandleViewDestroyed()
        {
            // Reached through the view, so the view's ViewModel must still be set when this runs.
            view.ViewModel.Dispose();
        }
    }
}
