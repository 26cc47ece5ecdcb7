/*
 * Gives code that holds only the view access to the manual trade control's view model.
 */
namespace Jalvivex.ClientTerminal.Part.ManualTradeControl
{
    public interface IManualTradeControlView
    {
        ManualTradeControlViewModel ViewModel { get; }
    }
}
