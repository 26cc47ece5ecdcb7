/*
 * Debug hotkey command that freezes the thread running it by spinning forever; it does not read
 * its parameters or context.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Hangs the UI thread of the current window.
    /// </summary>
    public class HangThreadCommand : EventCommandBase
    {
        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string HangThreadCommandId = @"HangTheThread";

        public HangThreadCommand() :
            base(HangThreadCommandId, DebugCommandProvider.CategoryInfo)
        {
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // The loop has no exit, so Execute never returns a value and the calling thread stays
            // busy until the process ends.
            while (true)
            {
            }
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Hang the window by starting an infinite loop");
        }
    }
}
