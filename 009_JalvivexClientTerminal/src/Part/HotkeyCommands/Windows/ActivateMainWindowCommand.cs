/*
 * Hotkey command that brings the main window forward through the close/minimize manager; its id
 * and the "Windows" category from CloseMinimizeManagerCommandProvider are fixed at construction.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    public class ActivateMainWindowCommand : EventCommandBase
    {
        /// <summary>
        /// Command id passed to EventCommandBase together with the Windows category descriptor.
        /// </summary>
        public const string ActivateMainWindowCommandId = "ActivateMain";
        private readonly ICloseMinimizeManager closeMinimizeManager;

        public ActivateMainWindowCommand(ICloseMinimizeManager closeMinimizeManager)
            : base(ActivateMainWindowCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
            this.closeMinimizeManager = closeMinimizeManager;
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // Reports failure with false instead of throwing when the manager has no main window;
            // the parameters and context are not used.
            if (closeMinimizeManager.MainWindow == null)
            {
                return false;
            }
            closeMinimizeManager.MainWindow.ActivateView();
            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Go to main window");
        }
    }
}
