/*
 * Debug hotkey command that asks the window manager for the window dispatcher presenter and
 * activates its view, whichever window the hotkey came from.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.WindowDispatcher;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys.Commands.System
{
    /// <summary>
    /// Opens the window dispatcher.
    /// </summary>
    public class OpenWindowDispatcherCommand : EventCommandBase
    {
        /// <summary>
        /// Injected window manager, the only source of the dispatcher presenter.
        /// </summary>
        private readonly IWindowManager windowManager;

        /// <summary>
        /// Identifier of this command.
        /// </summary>
        public const string OpenWindowDispatcherCommandId = @"OpenWindowDispatcher";

        public OpenWindowDispatcherCommand(IWindowManager windowManager) :
            base(OpenWindowDispatcherCommandId, DebugCommandProvider.CategoryInfo)
        {
            this.windowManager = windowManager;
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // Parameters and context are unused; the command reports success whenever Get and
            // ActivateView return without throwing.
            windowManager.Get<WindowDispatcherFormPresenter>().ActivateView();

            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T(@"Open window dispatcher");
        }
    }
}
