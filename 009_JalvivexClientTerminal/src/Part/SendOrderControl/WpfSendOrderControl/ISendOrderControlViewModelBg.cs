namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
    /// <summary>
    /// Background side of the view model, which routes no call there.
    /// </summary>
    public interface ISendOrderControlViewModelBg
    {
    }
}
