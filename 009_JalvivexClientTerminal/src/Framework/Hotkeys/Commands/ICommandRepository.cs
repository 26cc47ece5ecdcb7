/*
 * Looks up a hotkey command by its string id through an indexer.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public interface ICommandRepository
    {
        IEventCommand this[string commandId] { get; }
    }
}
