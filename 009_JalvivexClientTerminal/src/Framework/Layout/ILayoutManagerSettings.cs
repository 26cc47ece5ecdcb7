/*
 * Layout setting shared by frontend and backend: the FirstStart flag.
 */
namespace Jalvivex.ClientTerminal.Framework.Layout
{
    public interface ILayoutManagerSettings
    {
        bool FirstStart { get; set; }
    }
}
