namespace Jalvivex.ClientTerminal.Part.MainControl
{
    /// <summary>
    /// UI side of the trader-state model's context resolution; the model reads its figures
    /// straight from the trader state, so nothing is marshalled to the UI thread yet.
    /// </summary>
    public interface IMarketTraderStateModelUI
    {
    }
}
