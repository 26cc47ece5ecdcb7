using System;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands
{
    /// <summary>
    /// Base for commands that take parameters of type T; the untyped calls are cast to T and
    /// passed to the typed overloads.
    /// </summary>
    public abstract class CommandWithParametersBase<T> : EventCommandBase where T : ICommandParameters
    {
        protected CommandWithParametersBase(string commandId, ICommandCategoryInfo category)
            : base(commandId, category)
        {
        }

        public override Type ParametersType => typeof(T);

        /// <summary>
        /// Parameters of another type throw InvalidCastException here. Null passes through as null
        /// when T is a reference type. The other three overrides below cast the same way.
        /// </summary>
        public sealed override bool Execute(ICommandParameters parameters, IEventContext context) => Execute((T)parameters, context);

        public sealed override bool SupportsContext(ICommandParameters parameters, IEventContext context) => SupportsContext((T)parameters, context);

        public sealed override bool SupportsEventType(ICommandParameters parameters, Type eventType) => SupportsEventType((T)parameters, eventType);

        public sealed override string GetDescription(ICommandParameters parameters) => GetDescription((T)parameters);

        protected abstract bool Execute(T parameters, IEventContext context);

        /// <summary>
        /// By default any context and event type are supported, as in EventCommandBase.
        /// </summary>
        protected virtual bool SupportsContext(T parameters, IEventContext context) => base.SupportsContext(parameters, context);

        protected virtual bool SupportsEventType(T parameters, Type eventType) => base.SupportsEventType(parameters, eventType);

        protected abstract string GetDescription(T parameters);
    }
}
