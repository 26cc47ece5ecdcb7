/*
 * Hotkey command that closes the window attached to the event context; it belongs to the debug
 * category and is offered only when the context carries a window.
 */
using System;

using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

using NLog;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Closes the current <see cref="ICloseableWindow"/>.
    /// </summary>
    public class CloseWindowCommand : EventCommandBase
    {
        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string
            CloseWindowCommandId = @"CloseWindow";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public CloseWindowCommand() :
            base(CloseWindowCommandId, DebugCommandProvider.CategoryInfo)
        {
        }

        /// <summary>
        /// Execute reads context.Window without a null check, relying on the same condition that
        /// SupportsContext tests; a window that is already disposed is logged and ignored rather
        /// than failing the command.
        /// </summary>
        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            try
            {
                context.Window.Close();
            }
            catch (ObjectDisposedException ex)
            {
                logger.Info(@"Can't close disposed window", ex);
            }


            // Reports success even when Close threw ObjectDisposedException.
            return true;
        }

        public override bool SupportsContext(ICommandParameters parameters, IEventContext context)
        {
            return context.Window != null;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Close current window");
        }
    }
}
