/*
 * Hotkey command that re-centers the dynamic view of a Level 2 window. In any other window it does
 * nothing and returns false.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.Level2Form;
using Jalvivex.ClientTerminal.Part.SendOrderControl;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System.Timers;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Level2
{
    public class Level2CenteringCommand
        : EventCommandBase
    {
        public const string Level2CenteringCommandId = "Level2Centering";

        public Level2CenteringCommand()
            : base(Level2CenteringCommandId, Level2CommandsProvider.CategoryInfo)
        {
        }

        public override bool Execute(ICommandParameters parameters, IEventContext context)
        {
            // Execute checks the window type itself because this class does not override
            // SupportsContext. Returning false tells the caller that the hotkey had no effect.
            if (!(context.Window is Level2FormPresenter))
            {
                return false;
            }

            ((Level2FormPresenter) context.Window).CenterDynamicView();
            return true;
        }

        public override string GetDescription(ICommandParameters parameters)
        {
            return Strings.T("Center Dynamic Level2");
        }
    }
}
