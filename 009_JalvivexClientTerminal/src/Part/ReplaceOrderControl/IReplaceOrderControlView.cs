/*
 * Exposes the replace order control's view model and a shutdown call.
 */
namespace Jalvivex.ClientTerminal.Part.ReplaceOrderControl
{
    public interface IReplaceOrderControlView
    {
        ReplaceOrderControlViewModel ViewModel { get; }

        void Shutdown();
    }
}
