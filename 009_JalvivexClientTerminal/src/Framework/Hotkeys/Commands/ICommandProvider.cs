/*
 * A command repository that can also return all of its commands as an array.
 */
namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public interface ICommandProvider : ICommandRepository
    {
        IEventCommand[] GetCommands();
    }
}
