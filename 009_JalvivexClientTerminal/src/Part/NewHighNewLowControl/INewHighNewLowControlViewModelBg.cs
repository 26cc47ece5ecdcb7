namespace Jalvivex.ClientTerminal.Part.NewHighNewLowControl
{
    /// <summary>
    /// Background side of the scanner's context resolution; filter responses are handled on the
    /// thread they arrive on, so nothing is queued to the background.
    /// </summary>
    public interface INewHighNewLowControlViewModelBg
    {
    }
}
