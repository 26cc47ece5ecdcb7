namespace Jalvivex.ClientTerminal.Framework.Linkage
{
    /// <summary>
    /// Common base of the link manager's backend and frontend settings; each side declares its own
    /// LinkGroups list.
    /// </summary>
    public interface ILinkManagerSettings
    {
    }
}
