/*
 * Hotkey command that shuts the application down by calling ExitApplication on the close/minimize
 * manager, filed under the "Windows" category of CloseMinimizeManagerCommandProvider.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Manager.Views;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Windows
{
    public class ExitApplicationCommand : EventCommandBase
    {
        public const string ExitApplicationCommandId = "ExitApplication";
        private readonly ICloseMinimizeManager closeMinimizeManager;

        public ExitApplicationCommand(ICloseMinimizeManager closeMinimizeManager)
            : base(ExitApplicationCommandId, CloseMinimizeManagerCommandProvider.CategoryInfo)
        {
            this.closeMinimizeManager = closeMinimizeManager;
        }

        /// <summary>
        /// Ignores its parameters and context; it returns true whenever the call to ExitApplication
        /// with false comes back without throwing, so the result never signals a refused exit.
        /// </summary>
        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            closeMinimizeManager.ExitApplication(false);
            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Exit application");
        }
    }
}
