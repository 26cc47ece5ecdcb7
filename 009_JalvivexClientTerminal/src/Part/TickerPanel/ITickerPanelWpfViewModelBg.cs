namespace Jalvivex.ClientTerminal.Part.TickerPanel
{
    /// <summary>
    /// Background side of the ticker panel view model's context resolution; the symbol list is
    /// rebuilt on the UI side, so nothing is queued to the background.
    /// </summary>
    public interface ITickerPanelWpfViewModelBg
    {
    }
}
