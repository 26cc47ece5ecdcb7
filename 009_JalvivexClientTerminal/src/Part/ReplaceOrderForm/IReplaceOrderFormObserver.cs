namespace Jalvivex.ClientTerminal.Part.ReplaceOrderForm
{
    /// <summary>
    /// The replace order window's presenter, as its view sees it; the view calls nothing back yet.
    /// </summary>
    public interface IReplaceOrderFormObserver
    {
    }
}
