namespace Jalvivex.ClientTerminal.Part.ReplaceOrderForm
{
    /// <summary>
    /// The replace order window's presenter: shows the window and releases the control when it
    /// closes.
    /// </summary>
    public interface IReplaceOrderFormObserver
    {
        void ActivateView();
        void HandleViewDestroyed();
    }
}
