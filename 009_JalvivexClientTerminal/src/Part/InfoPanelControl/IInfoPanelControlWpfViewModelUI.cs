namespace Jalvivex.ClientTerminal.Part.InfoPanelControl
{
    /// <summary>
    /// UI-thread side of the view model; no call is routed there yet.
    /// </summary>
    public interface IInfoPanelControlWpfViewModelUI
    {
    }
}
