namespace Jalvivex.ClientTerminal.Framework.Manager
{
    /// <summary>
    /// Marks a presenter type of which the window manager keeps one instance only.
    /// </summary>
    public interface ISingleWindow
    {
    }
}
