namespace Jalvivex.ClientTerminal.Part.PositionsForm
{
    /// <summary>
    /// Background side of the positions window view model's context resolution; settings changes
    /// are handled where they are raised, so nothing is queued to the background.
    /// </summary>
    public interface IPositionsFormViewModelBackground
    {
    }
}
