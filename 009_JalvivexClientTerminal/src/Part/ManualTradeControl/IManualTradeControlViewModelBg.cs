namespace Jalvivex.ClientTerminal.Part.ManualTradeControl
{
    /// <summary>
    /// Background side of the view model; no call is routed there yet.
    /// </summary>
    public interface IManualTradeControlViewModelBg
    {
    }
}
