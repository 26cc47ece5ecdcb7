/*
 * Exposes only the caption of a hotkey command category.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public interface ICommandCategoryInfo
    {
        string Caption { get; }
    }
}
