/*
 * Holds one event-to-command pairing together with the binding item it belongs to, with every
 * value fixed at construction except the command. The command is resolved lazily: the first read
 * of Command indexes the repository by command id and keeps the result, so later reads reuse that
 * instance even if the repository has changed since.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    public class HotkeyCachedBindingData
    {
        private readonly HotkeyBindingEnabledState enabled;
        private readonly IEvent boundEvent;
        private readonly string commandId;
        private readonly ICommandRepository commandRepository;
        private readonly ICommandParameters parameters;
        private readonly HotkeyBindingItem associatedItem;

        public HotkeyCachedBindingData(IEvent boundEvent, string commandId, ICommandRepository commandRepository, ICommandParameters parameters, HotkeyBindingEnabledState enabled, HotkeyBindingItem associatedItem)
        {
            this.boundEvent = boundEvent;
            this.commandId = commandId;
            this.commandRepository = commandRepository;
            this.parameters = parameters;
            this.enabled = enabled;
            this.associatedItem = associatedItem;
        }

        public HotkeyBindingItem AssociatedItem => this.associatedItem;
        public IEvent BoundEvent => this.boundEvent;
        private IEventCommand command;
        public IEventCommand Command
        {
            get
            {
                // A null result from the repository is not kept, so every later read repeats the
                // lookup until a command is returned.
                if (this.command == null)
                {
                    this.command = this.commandRepository[this.commandId];
                }
                return this.command;
            }
        }
        public ICommandParameters Parameters => this.parameters;
        public string CommandId => this.commandId;
        public HotkeyBindingEnabledState Enabled => this.enabled;
    }
}
