namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    /// <summary>
    /// UI-thread side of the view model, which routes no call there.
    /// </summary>
    public interface IWpfLevel2ViewModelUI
    {
    }
}
