namespace Jalvivex.ClientTerminal.Framework.Menu
{
    /// <summary>
    /// Marks a presenter type that the window menu scans for its MenuWindow attributes.
    /// </summary>
    public interface IMenuAware
    {
    }

    /// <summary>
    /// A presenter listed under the window menu's open windows while it lives.
    /// </summary>
    public interface IMenuWindow : Manager.IManagedPresenter
    {
    }
}
