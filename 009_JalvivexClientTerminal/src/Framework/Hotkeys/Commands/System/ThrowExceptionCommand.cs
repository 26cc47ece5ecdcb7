/*
 * Debug hotkey command that simulates a crash by throwing a plain Exception from Execute, on
 * whatever thread runs the command.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Simulates exception in the UI thread of the current window.
    /// </summary>
    public class ThrowExceptionCommand : EventCommandBase
    {
        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string ThrowExceptionCommandId = @"ThrowException";

        public ThrowExceptionCommand() :
            base(ThrowExceptionCommandId, DebugCommandProvider.CategoryInfo)
        {
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // Nothing here catches it, so Execute never returns normally and the exception reaches
            // its caller; the message is fixed and the parameters and context are ignored.
            throw new Exception(@"Exception requested by a user.");
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Simulate window crash by throwing exception in its UI message loop");
        }
    }
}
