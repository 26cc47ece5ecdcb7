namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    /// <summary>
    /// What an alerts tab's settings backend and frontend share; the grid layout differs in type on
    /// each side, so nothing yet.
    /// </summary>
    public interface IAlertsTabControlSettings
    {
    }
}
