/*
 * Observer for load, send and cancel-all clicks and account changes, which receive the old
 * account, plus an OrderSent event.
 */
using System;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    public interface ISendOrderObserver
    {
        void HandleLoaded();
        void OnOrderSendButtonClick();
        void OnCancelAllButtonClick();

        event EventHandler<SendOrderEventArgs> OrderSent;
        void HandleAccountChanged(string oldAccount);
    }
}
