namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    /// <summary>
    /// What the scanner window's settings backend and frontend share besides the control settings,
    /// whose type differs on each side; nothing yet.
    /// </summary>
    public interface INewHighNewLowFormSettings
    {
    }
}
