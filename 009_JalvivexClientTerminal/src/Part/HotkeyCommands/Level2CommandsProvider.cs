/*
 * Puts the one Level 2 centering command into a provider by passing it with the hotkey manager to
 * CommandProviderBase, and exposes a static descriptor for the "Level2 Actions" category.
 */
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Level2;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands
{
    public class Level2CommandsProvider : CommandProviderBase
    {
        public static readonly ICommandCategoryInfo CategoryInfo = new CommandCategoryInfo(Strings.T("Level2 Actions"));

        public Level2CommandsProvider(IHotkeyManager hotkeyManager, Level2CenteringCommand level2CenteringCommand) :
            base(hotkeyManager, level2CenteringCommand)
        {

        }
    }
}
