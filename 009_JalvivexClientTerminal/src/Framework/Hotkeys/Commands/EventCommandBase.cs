using System;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Base for commands without parameters: any context and any event type are supported unless a
    /// subclass narrows them.
    /// </summary>
    public abstract class EventCommandBase : IEventCommand
    {
        protected EventCommandBase(string commandId, ICommandCategoryInfo category)
        {
            this.CommandId = commandId;
            this.Category = category;
        }

        public string CommandId { get; }

        public ICommandCategoryInfo Category { get; }

        /// <summary>
        /// Null means the command takes no parameters; CommandWithParametersBase returns its T
        /// here.
        /// </summary>
        public virtual Type ParametersType => null;

        public abstract bool Execute(ICommandParameters parameters, IEventContext context);

        /// <summary>
        /// Returning true here and in SupportsEventType makes a command available everywhere until
        /// a subclass narrows it.
        /// </summary>
        public virtual bool SupportsContext(ICommandParameters parameters, IEventContext context)
        {
            return true;
        }

        public virtual bool SupportsEventType(ICommandParameters parameters, Type eventType)
        {
            return true;
        }

        public abstract string GetDescription(ICommandParameters parameters);
    }
}
