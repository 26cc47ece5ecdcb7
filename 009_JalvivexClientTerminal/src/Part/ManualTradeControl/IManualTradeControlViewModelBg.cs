namespace Jalvivex.ClientTerminal.Part.ManualTradeControl
{
    /// <summary>
    /// Background side of the view model, which routes no call there.
    /// </summary>
    public interface IManualTradeControlViewModelBg
    {
    }
}
