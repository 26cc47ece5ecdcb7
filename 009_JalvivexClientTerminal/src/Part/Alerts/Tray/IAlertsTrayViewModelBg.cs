namespace Jalvivex.ClientTerminal.Part.Alerts.Tray
{
    /// <summary>
    /// Background side of the tray pop-up's context resolution; the pop-up does its work on the
    /// threads the events arrive on, so nothing is queued to the background yet.
    /// </summary>
    public interface IAlertsTrayViewModelBg
    {
    }
}
