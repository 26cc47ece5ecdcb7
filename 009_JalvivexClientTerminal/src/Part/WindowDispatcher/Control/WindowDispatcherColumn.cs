/*
 * Columns of the window dispatcher list; Caption is zero, so it is the enum's default.
 */
namespace Jalvivex.ClientTerminal.Part.WindowDispatcher.Control
{
    public enum WindowDispatcherColumn
    {
        Caption,
        Cpu
    }
}
