namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    /// <summary>
    /// UI-thread side of the view model; no call is routed there yet.
    /// </summary>
    public interface IWpfLevel2ViewModelUI
    {
    }
}
