using System.Linq;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Holds a fixed set of commands and registers itself with the hotkey manager on creation.
    /// </summary>
    public abstract class CommandProviderBase : ICommandProvider
    {
        private readonly IEventCommand[] commands;

        protected CommandProviderBase(IHotkeyManager hotkeyManager, params IEventCommand[] commands)
        {
            this.commands = commands;
            hotkeyManager.RegisterCommandProvider(this);
        }

        /// <summary>
        /// Unknown command ids return null.
        /// </summary>
        public IEventCommand this[string commandId] => this.commands.FirstOrDefault(c => c.CommandId == commandId);

        public IEventCommand[] GetCommands() => (IEventCommand[])this.commands.Clone();
    }
}
