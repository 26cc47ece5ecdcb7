namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    /// <summary>
    /// UI-thread side of the view model, which routes no call there.
    /// </summary>
    public interface IInfoPanelControlWpfViewModelUI
    {
    }
}
