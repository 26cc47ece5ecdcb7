namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
    /// <summary>
    /// UI side of the view model's context resolution; the model's properties notify the view
    /// themselves, so nothing is queued to the UI thread.
    /// </summary>
    public interface IExecutionServerSettingsControlViewModelUI
    {
    }
}
