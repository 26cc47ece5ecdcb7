namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
    /// <summary>
    /// Background side of the view model; no call is routed there yet.
    /// </summary>
    public interface ISendOrderControlViewModelBg
    {
    }
}
