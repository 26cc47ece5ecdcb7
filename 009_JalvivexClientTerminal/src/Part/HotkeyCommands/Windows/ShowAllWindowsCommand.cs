/*
 * Two hotkey commands hand a whole-terminal window action to the close/minimize manager: one calls
 * RestoreAll and the other MinimizeAll. Each takes the manager in its constructor and registers
 * under CloseMinimizeManagerCommandProvider.CategoryInfo, so both share one command category.
 * Execute reads neither the parameters nor the event context. It reports success once the manager
 * call returns.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    /// <summary>
    /// Hotkey command that restores every window of the terminal, as the tray icon's "show all" does.
    /// </summary>
    public class ShowAllWindowsCommand : EventCommandBase
    {
        /// <summary>
        /// Bindings match their command by this id through CommandId.
        /// </summary>
        public const string ShowAllWindowsCommandId = "ShowAllWindows";
        private readonly ICloseMinimizeManager closeMinimizeManager;

        public ShowAllWindowsCommand(ICloseMinimizeManager closeMinimizeManager)
            : base(ShowAllWindowsCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
            this.closeMinimizeManager = closeMinimizeManager;
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            closeMinimizeManager.RestoreAll();
            // Always returns true; nothing about the outcome of RestoreAll is checked.
            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            // The description is the same whatever the parameters.
            return Strings.T("Show all windows");
        }
    }

    /// <summary>
    /// Hotkey command that minimizes every window of the terminal, as the tray icon's "hide all" does.
    /// </summary>
    public class MinimizeAllWindowsCommand : EventCommandBase
    {
        /// <summary>
        /// Bindings match their command by this id through CommandId.
        /// </summary>
        public const string MinimizeAllWindowsCommandId = "MinimizeAllWindows";
        private readonly ICloseMinimizeManager closeMinimizeManager;

        public MinimizeAllWindowsCommand(ICloseMinimizeManager closeMinimizeManager)
            : base(MinimizeAllWindowsCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
            this.closeMinimizeManager = closeMinimizeManager;
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            closeMinimizeManager.MinimizeAll();
            // Always returns true; nothing about the outcome of MinimizeAll is checked.
            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Minimize all windows");
        }
    }
}
