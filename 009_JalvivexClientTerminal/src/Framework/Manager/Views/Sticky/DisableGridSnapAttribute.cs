namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky
{
    /// <summary>
    /// Windows whose presenter type carries this attribute are not snapped to the grid.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class DisableGridSnapAttribute : System.Attribute
    {
    }
}
