/*
 * Contract for a command bound to events. It says whether it supports a given context or event
 * type, runs with parameters and a context, and returns a success flag. It also gives a
 * description, the type of its parameters, and a category.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    public interface IEventCommand
    {
        string CommandId { get; }
        bool Execute(ICommandParameters parameters, IEventContext context);
        bool SupportsContext(ICommandParameters parameters, IEventContext context);
        bool SupportsEventType(ICommandParameters parameters, Type eventType);
        string GetDescription(ICommandParameters parameters);

        Type ParametersType { get; }

        ICommandCategoryInfo Category { get; }
    }
}
