namespace Jalvivex.ClientTerminal.Part.NotifyIcon
{
    /// <summary>
    /// The tray icon's view model makes no calls across threads: its context interfaces are empty.
    /// </summary>
    public interface INotifyIconViewModelUi
    {
    }

    public interface INotifyIconViewModelBg
    {
    }
}
