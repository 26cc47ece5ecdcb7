/*
 * Wraps an event command for display and reads its description once, at construction. The
 * description is cached in a field, so later reads return that same string.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public class CommandWithParametersViewModel : ICommandViewModel, IDisposable
    {
        private readonly IEventCommand eventCommand;

        private readonly string description;

        public CommandWithParametersViewModel(IEventCommand eventCommand)
        {
            this.eventCommand = eventCommand;
            // The description is requested with a null argument.
            this.description = eventCommand.GetDescription(null);
        }

        public string Description => this.description;

        public IEventCommand EventCommand => this.eventCommand;

        /// <summary>
        /// Does nothing here. It is virtual so that derived view models can release their own
        /// resources.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
