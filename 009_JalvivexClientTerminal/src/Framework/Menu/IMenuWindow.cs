namespace Jalvivex.ClientTerminal.Framework.Menu
{
    /// <summary>
    /// Marks a presenter type that the window menu scans for its MenuWindow attributes.
    /// </summary>
    public interface IMenuAware
    {
    }

    /// <summary>
    /// A presenter listed under the window menu's open windows while it lives; being IMenuAware, its MenuWindow
    /// attributes give it its menu entry too.
    /// </summary>
    public interface IMenuWindow : Manager.IManagedPresenter, IMenuAware
    {
    }
}
