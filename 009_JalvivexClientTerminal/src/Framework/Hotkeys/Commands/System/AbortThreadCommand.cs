using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Aborts the UI thread of the current window.
    /// </summary>
    public class AbortThreadCommand : EventCommandBase
    {
        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string AbortThreadCommandId = @"AbortThread";

        public AbortThreadCommand() :
            base(AbortThreadCommandId, DebugCommandProvider.CategoryInfo)
        {
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // Relies on SupportsContext having been checked first. With no window, context.Window
            // is null and this line throws.
            context.Window.UIThread.Thread.Abort();

            return true;
        }

        /// <summary>
        /// Restricts the command to contexts that carry a window, which Execute dereferences.
        /// </summary>
        public override bool SupportsContext(ICommandParameters parameters, IEventContext context)
        {
            return context.Window != null;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Simulate window crash by aborting its UI thread");
        }
    }
}
