namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
    /// <summary>
    /// What the form's settings backend and frontend share besides the display settings, whose type
    /// differs on each side; nothing yet.
    /// </summary>
    public interface IExecutionServerSettingsFormSettings
    {
    }
}
