namespace Jalvivex.ClientTerminal.Part.MainForm
{
    /// <summary>
    /// The main window's view model does no work of its own in the background.
    /// </summary>
    public interface IMainFormViewModelBg
    {
    }
}
