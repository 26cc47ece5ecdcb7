/*
 * Debug hotkey command that simulates a window crash by aborting the current task of the window's
 * UI thread; it is offered only when the event context carries a window.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Ends the UI message loop of the current window.
    /// </summary>
    public class EndUILoopCommand : EventCommandBase
    {
        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string EndUILoopCommandId = @"EndUILoop";

        public EndUILoopCommand() :
            base(EndUILoopCommandId, DebugCommandProvider.CategoryInfo)
        {
        }

        /// <summary>
        /// Uses context.Window without a null check, relying on the condition that SupportsContext
        /// tests; it returns true as soon as the abort call returns.
        /// </summary>
        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            context.Window.UIThread.AbortCurrentTask();

            return true;
        }

        public override bool SupportsContext(ICommandParameters parameters, IEventContext context)
        {
            return context.Window != null;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Simulate window crash by forcefully ending its UI message loop");
        }
    }
}
